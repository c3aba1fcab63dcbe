/*
 * Works out padded bounds on the XZ plane from the formation slot transforms when the component
 * wakes, and clamps positions into those bounds. There are two boxes: a tight UI box and a wider
 * world box. Form ids map to slot transforms by index, and the nearest-slot search returns such an
 * id. The combination lookups pick from a separate list of three positions and mirror X depending
 * on which side the supporter stands.
 */
using UnityEngine;

namespace LandeLor.Game.Sh
{
	public class ShPlayerFormManager : MonoBehaviour
	{
		[SerializeField]
		private Transform[] formationTformList;

		[SerializeField]
		private Transform[] m_combinaionPositionList;

		private Vector3 mUIMin;

		private Vector3 mUIMax;

		private Vector3 mWorldMin;

		private Vector3 mWorldMax;

		private void Awake()
		{
			MakeFormMinMax();
		}

		/// <summary>
		/// Starts from ±100 sentinels, grows to the slot extents and pads them. Example: slot X
		/// from -2 to 2 and Z from 0 to 3 give a UI box of X -2.5..2.5 and Z -0.5..3.5, and a world
		/// box of X -4.5..4.5 and Z -1..4. Y is zeroed in both boxes and is never clamped.
		/// </summary>
		private void MakeFormMinMax()
		{
			mUIMin = Vector3.one * 100f;
			mUIMax = Vector3.one * -100f;
			for (int i = 0; i < formationTformList.Length; i++)
			{
				Vector3 position = formationTformList[i].position;
				if (mUIMin.x > position.x)
				{
					mUIMin.x = position.x;
				}
				if (mUIMax.x < position.x)
				{
					mUIMax.x = position.x;
				}
				if (mUIMin.z > position.z)
				{
					mUIMin.z = position.z;
				}
				if (mUIMax.z < position.z)
				{
					mUIMax.z = position.z;
				}
			}
			mUIMin.x -= 0.5f;
			mUIMax.x += 0.5f;
			mUIMin.z -= 0.5f;
			mUIMax.z += 0.5f;
			mUIMin.y = default(float);
			mUIMax.y = default(float);
			mWorldMin = mUIMin;
			mWorldMax = mUIMax;
			mWorldMin.x -= 2f;
			mWorldMax.x += 2f;
			mWorldMin.z -= 0.5f;
			mWorldMax.z += 0.5f;
			mWorldMax.y = default(float);
			mWorldMin.y = default(float);
		}

		private void Update()
		{
		}

		public Transform GetTransform(PlayerFormId formId)
		{
			// The enum's integer value is used directly as the array index, so the inspector order
			// must follow PlayerFormId.
			return formationTformList[(int)formId];
		}

		public Vector3 GetPosition(PlayerFormId formId)
		{
			Transform transform = GetTransform(formId);
			return transform.position;
		}

		/// <summary>
		/// Compares squared distance against each slot's localPosition and returns the index of the
		/// closest slot. It falls back to Front_Center when the list is empty.
		/// </summary>
		public PlayerFormId SearchNearFormPositionId(Vector3 position)
		{
			float num = 99999f;
			PlayerFormId result = PlayerFormId.Front_Center;
			for (int i = 0; i < formationTformList.Length; i++)
			{
				Vector3 a = formationTformList[i].localPosition - position;
				if (num > a.sqrMagnitude)
				{
					num = a.sqrMagnitude;
					result = (PlayerFormId)i;
				}
			}
			return result;
		}

		public Vector3 ClampUIFormPosition(Vector3 posi)
		{
			if (posi.x < mUIMin.x)
			{
				posi.x = mUIMin.x;
			}
			else if (posi.x > mUIMax.x)
			{
				posi.x = mUIMax.x;
			}
			if (posi.z < mUIMin.z)
			{
				posi.z = mUIMin.z;
			}
			else if (posi.z > mUIMax.z)
			{
				posi.z = mUIMax.z;
			}
			return posi;
		}

		public Vector3 ClampWorldFormPosition(Vector3 posi)
		{
			if (posi.x < mWorldMin.x)
			{
				posi.x = mWorldMin.x;
			}
			else if (posi.x > mWorldMax.x)
			{
				posi.x = mWorldMax.x;
			}
			if (posi.z < mWorldMin.z)
			{
				posi.z = mWorldMin.z;
			}
			else if (posi.z > mWorldMax.z)
			{
				posi.z = mWorldMax.z;
			}
			return posi;
		}

		/// <summary>
		/// Combination numbers 1 to 3 select list entries 0 to 2. For number 3 the X is negated
		/// when the supporter is on the left line. Any other number yields Vector3.zero.
		/// </summary>
		public Vector3 GetCombinationSupporterPosition(int combNumber, ShPlayer supporter)
		{
			int num = combNumber - 1;
			switch (combNumber)
			{
			case 1:
			case 2:
				return m_combinaionPositionList[num].position;
			case 3:
			{
				Vector3 position = m_combinaionPositionList[num].position;
				if (supporter.isLeftFormLine)
				{
					position.x = 0f - position.x;
				}
				return position;
			}
			default:
				return Vector3.zero;
			}
		}

		public Vector3 GetCombinationMainPosition(int combNumber, ShPlayer supporter)
		{
			switch (combNumber)
			{
			case 1:
			case 2:
				return GetPosition(PlayerFormId.Front_Center);
			case 3:
			{
				// The main player for combination 3 uses the same third entry as the supporter but
				// mirrors on the opposite condition, so the two stand on opposite sides.
				Vector3 position = m_combinaionPositionList[2].position;
				if (!supporter.isLeftFormLine)
				{
					position.x = 0f - position.x;
				}
				return position;
			}
			default:
				return Vector3.zero;
			}
		}
	}
}
