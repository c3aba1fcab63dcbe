/*
 * Shows school backgrounds by loading a place's mesh and texture bundles through the shared
 * GameAssetManager. It instantiates the mesh under itself, fills empty material slots with the
 * loaded textures, sets the camera filter for the place and, for the beach, plays a looping sound
 * bank. LoadSetting must finish before Load, since model loading and activation read the loaded
 * DySchoolSetting tables. Loading and releasing run as coroutines, so callers poll IsLoading and
 * IsReleased. A separate UI canvas of RawImages shows still pictures, which FadePicture wrappers
 * fade and move each frame while that canvas is active; showing a picture hides the model.
 */
namespace LandeLor.Game.Dy
{
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.UI;

	public class DySchoolManager : MonoBehaviour
	{
		[SerializeField]
		private GameObject m_backPictureCanvas;

		[SerializeField]
		private DyCameraFilter m_cameraFilter;

		private GameObject m_obj;
		private IDySchoolObjSwitch m_switchObj;
		/// <summary>
		/// Children of the picture canvas, index-matched with m_fade; index 0 is the main picture
		/// and index 1 the crossfade layer.
		/// </summary>
		private RawImage[] m_pictureImage;

		private int m_meshHash;
		private int m_textureHash;
		private DySchoolSetting m_setting;
		private int m_settingHash;
		private DySoundManager.Bank m_seBank;

		/// <summary>
		/// -1 until a place has loaded; stores the ePlace value as an int.
		/// </summary>
		private int m_currentPlace = -1;
		private int m_currentTexture = -1;

		/// <summary>
		/// -1 when no loop SE is playing.
		/// </summary>
		private int m_seChannel = -1;
		private CustomSetting[] m_customSetting;
		private FadePicture[] m_fade;

		/// <summary>
		/// Place substitutions applied by Load; there is one lookup, so chains are not followed.
		/// </summary>
		private Dictionary<DyConst.ePlace, DyConst.ePlace> m_dicReplace = new Dictionary<DyConst.ePlace, DyConst.ePlace>(8);

		public DyCameraFilter CameraFilter
		{
			get { return m_cameraFilter; }
		}

		private void Start()
		{
			if (DyScene.Instance != null)
			{
				DyScene.Instance.SchoolManager = this;
			}
			// true includes inactive images.
			m_pictureImage = m_backPictureCanvas.GetComponentsInChildren<RawImage>(true);
			m_fade = new FadePicture[m_pictureImage.Length];
			for (int i = 0; i < m_pictureImage.Length; i++)
			{
				m_pictureImage[i].gameObject.SetActive(false);
				m_fade[i] = new FadePicture(m_pictureImage[i]);

				// Sibling order follows array order, so image 1 draws over image 0 during a
				// crossfade.
				m_pictureImage[i].transform.SetSiblingIndex(i);
			}

			m_seBank = DySoundManager.Bank.None;
			m_seChannel = -1;

			this.IsReleased = false;
		}

		private void Update()
		{
			this.UpdateFade();
		}

		public IEnumerator LoadSetting()
		{
			// The asset manager is shared, so its callback is set before every Load call and
			// receives the loaded objects.
			LanbeTix.SingletonBehaviour<LandeLor.Game.Common.GameAssetManager>.Instance.loadedCallback = LoadedSetting;
			// Hash kept for unloading in CoroutineRelease.
			m_settingHash = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.GameAssetManager>.Instance.Load(LandeLor.Game.Common.GameAssetManager.FileType.MenuSetting, 2);
			while (LanbeTix.SingletonBehaviour<LandeLor.Game.Common.GameAssetManager>.Instance.isLoading)
			{
				yield return null;
			}
		}

		private IEnumerator LoadedSetting(Object[] objList)
		{
			// The first loaded object is taken as the settings asset.
			m_setting = objList[0] as DySchoolSetting;
			m_cameraFilter.SetTexture(m_setting.cameraFilterTexture);
			yield return null;
		}

		/// <summary>
		/// ローディング中か.
		/// </summary>
		/// <value><c>true</c> if this instance is loading; otherwise, <c>false</c>.</value>
		public bool IsLoading { get; private set; }

		/// <summary>
		/// 現在セットされている背景.
		/// </summary>
		/// <value>The current place.</value>
		public int CurrentPlace
		{
			get { return m_currentPlace; }
		}

		/// <value><c>true</c> if this instance is released; otherwise, <c>false</c>.</value>
		public bool IsReleased
		{
			get;
			private set;
		}

		/// <summary>
		/// 背景モデルをリリースする.
		/// </summary>
		public void Release()
		{
			// Stays false until the coroutine has unloaded everything.
			this.IsReleased = false;
			StartCoroutine(this.CoroutineRelease());
		}

		/// <summary>
		/// 背景モデルのリリースシーケンス.
		/// </summary>
		/// <returns>The release.</returns>
		private IEnumerator CoroutineRelease()
		{
			yield return this.UnloadModel();
			this.UnloadTexture();

			LanbeTix.SingletonBehaviour<LandeLor.Game.Common.GameAssetManager>.Instance.Unload(m_settingHash, true);

			this.IsReleased = true;
		}

		/// <summary>
		/// 背景モデルの読み込み.
		/// </summary>
		public bool Load(DyConst.ePlace place, DyConst.ePlaceTexture tex = DyConst.ePlaceTexture.NORMAL)
		{
			//ユーザーによるリプレイスの確認.
			DyConst.ePlace newPlace;
			if (m_dicReplace.TryGetValue(place, out newPlace))
			{
				place = newPlace;
			}

			//古い背景画像は消す.
			this.SetPictureActive(false);

			// IsLoading is already true when this returns, because the coroutine runs up to its
			// first yield at once; the return value is always true.
			StartCoroutine(this.CoroutineLoadModel(place, tex));
			return true;

		}

		private IEnumerator CoroutineLoadModel(DyConst.ePlace place, DyConst.ePlaceTexture tex)
		{
			this.IsLoading = true;

			var isUpdateModel = false;
			// Same place: the model, SE and filter are kept, and only the texture may change.
			if ((int)place != m_currentPlace)
			{
				this.SetSEActive(false);
				isUpdateModel = true;

				//状況を破棄する.
				if (m_obj != null)
				{
					// The old instance is destroyed before its bundle is unloaded.
					Destroy(m_obj);
					m_obj = null;
					m_switchObj = null;
				}
				yield return this.UnloadModel();


				// Waits for any other load on the shared manager, so its callback is not replaced
				// mid-load.
				while (LanbeTix.SingletonBehaviour<LandeLor.Game.Common.GameAssetManager>.Instance.isLoading)
				{
					yield return null;
				}

				LanbeTix.SingletonBehaviour<LandeLor.Game.Common.GameAssetManager>.Instance.loadedCallback = UserObjectInstanciate_BGMesh;
				m_meshHash = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.GameAssetManager>.Instance.Load(LandeLor.Game.Common.GameAssetManager.FileType.BG_School_Mesh, (int)place);
				while (LanbeTix.SingletonBehaviour<LandeLor.Game.Common.GameAssetManager>.Instance.isLoading)
				{
					yield return null;
				}
				// Searches this manager's children, which now include the new instance.
				m_customSetting = this.GetComponentsInChildren<CustomSetting>(true);

				//必要なら効果音をロードする.
				m_seBank = DySoundManager.Bank.None;
				// m_seBank is reset only after UnloadModel has used it to free the previous bank;
				// only BEACH loads a bank and starts its loop.
				if (place == DyConst.ePlace.BEACH)
				{
					m_seBank = DySoundManager.Bank.Beach;
					DyScene.Instance.SoundManager.LoadBank(m_seBank);
					while (DyScene.Instance.SoundManager.IsLoading)
					{
						yield return null;
					}
					this.SetSEActive(true);
				}

				// Filter type is looked up by place index in the settings table.
				m_cameraFilter.SetType(m_setting.cameraFilterTable[(int)place]);
				m_cameraFilter.SetActive(true);

				m_currentPlace = (int)place;
			}

			// Textures are reloaded whenever the model was, since they are written into the new
			// instance's materials.
			if ((int)tex != m_currentTexture || isUpdateModel)
			{
				this.UnloadTexture();

				while (LanbeTix.SingletonBehaviour<LandeLor.Game.Common.GameAssetManager>.Instance.isLoading)
				{
					yield return null;
				}

				LanbeTix.SingletonBehaviour<LandeLor.Game.Common.GameAssetManager>.Instance.loadedCallback = UserObjectInstanciate_BGTex;
				m_textureHash = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.GameAssetManager>.Instance.Load(LandeLor.Game.Common.GameAssetManager.FileType.BG_School_Tex, (int)place, (int)tex);
				while (LanbeTix.SingletonBehaviour<LandeLor.Game.Common.GameAssetManager>.Instance.isLoading)
				{
					yield return null;
				}
				m_currentTexture = (int)tex;
			}

			//モデルをアクティブ化.
			m_obj.SetActive(true);

			//専用セットアップの描画.
			for (int i = 0; i < m_customSetting.Length; i++)
			{
				// Each CustomSetting loads in turn after the model is active; this also reruns
				// when nothing was reloaded.
				yield return m_customSetting[i].Load();
			}

			this.IsLoading = false;
		}

		/// <summary>
		/// AssetBundleのインスタンス化.
		/// </summary>
		/// <returns>The bgmesh.</returns>
		/// <param name="objList">Object list.</param>
		private IEnumerator UserObjectInstanciate_BGMesh(Object[] objlist)
		{
			// The first loaded object is the prefab; false keeps its local transform relative to
			// this manager.
			m_obj = Instantiate<GameObject>((GameObject)objlist[0]);
			m_obj.transform.SetParent(this.transform, false);
			m_switchObj = m_obj.GetComponent<IDySchoolObjSwitch>();
			if (m_switchObj != null)
			{
				// Starts on switch index 0.
				m_switchObj.Switch(0);
			}
			yield break;
		}

		private IEnumerator UserObjectInstanciate_BGTex(Object[] objlist)
		{
			// Only materials with no main texture are filled. A material named Wall (Instance)
			// becomes Wall and takes the first loaded object, in list order, whose name contains
			// Wall. These are shared materials, so every renderer using one sees the texture.
			var rndList = m_obj.GetComponentsInChildren<Renderer>();
			foreach (var rnd in rndList)
			{
				for (int j = 0; j < rnd.sharedMaterials.Length; j++)
				{
					var mat = rnd.sharedMaterials[j];
					if (mat.mainTexture != null)
					{
						continue;
					}

					var strBase = mat.name.Replace(" (Instance)", string.Empty);
					for (int i = 0; i < objlist.Length; i++)
					{
						if (objlist[i].name.Contains(strBase))
						{
							mat.mainTexture = objlist[i] as Texture;
							break;
						}
					}
				}
			}
			yield break;
		}

		private IEnumerator UnloadModel()
		{
			// Custom settings unload first, one at a time, before the mesh bundle.
			if (m_customSetting != null)
			{
				for (int i = 0; i < m_customSetting.Length; i++)
				{
					yield return m_customSetting[i].Unload();
				}
				m_customSetting = null;
			}
			// A zero hash means nothing is loaded.
			if (m_meshHash != 0)
			{
				LanbeTix.SingletonBehaviour<LandeLor.Game.Common.GameAssetManager>.Instance.Unload(m_meshHash, true);
				m_meshHash = 0;
			}

			//SE解放.
			if (m_seBank != DySoundManager.Bank.None)
			{
				// m_seBank itself is not cleared here.
				yield return DyScene.Instance.SoundManager.UnloadBank(m_seBank);
			}
		}

		private void UnloadTexture()
		{
			//テクスチャ類の解放.
			if (m_textureHash != 0)
			{
				LanbeTix.SingletonBehaviour<LandeLor.Game.Common.GameAssetManager>.Instance.Unload(m_textureHash, true);
				m_textureHash = 0;
			}
		}

		/// <param name="active">If set to <c>true</c> active.</param>
		public void SetActive(bool active)
		{
			// Ignored until some place has loaded; the picture canvas is hidden either way.
			if (m_currentPlace < 0)
			{
				return;
			}
			this.SetModelActive(active);
			this.SetPictureActive(false);
		}

		private void SetModelActive(bool active)
		{
			if (active)
			{
				// Reapplies the place's filter type on activation.
				m_cameraFilter.SetType(m_setting.cameraFilterTable[m_currentPlace]);
			}
			m_cameraFilter.SetActive(active);
			if (m_obj != null)
			{
				m_obj.SetActive(active);
			}
			this.SetSEActive(active);
		}

		private void SetPictureActive(bool active)
		{
			m_backPictureCanvas.SetActive(active);
		}

		private void SetSEActive(bool active)
		{
			// No bank for this place, so nothing plays.
			if (m_seBank == DySoundManager.Bank.None)
			{
				return;
			}
			// Channel 0 is used and -1 marks stopped, so repeated calls neither restart nor
			// double-stop the loop.
			if (active && m_seChannel < 0)
			{
				m_seChannel = 0;
				DyScene.Instance.SoundManager.PlayExtraLoopSE(m_seBank, 0, m_seChannel);
			}
			else if (!active && m_seChannel >= 0)
			{
				DyScene.Instance.SoundManager.StopExtraLoopSE(m_seChannel);
				m_seChannel = -1;
			}
		}

		/// <summary>
		/// モデルがアクティブか.
		/// </summary>
		/// <value><c>true</c> if this instance is model active; otherwise, <c>false</c>.</value>
		public bool IsActive
		{
			get
			{
				if (m_obj != null)
				{
					return m_obj.activeSelf;
				}
				return false;
			}
		}

		/// <summary>
		/// アクティブにする子オブジェクトを設定する.
		/// 渡すのはインデックス.
		/// </summary>
		/// <param name="index">Index.</param>
		public void SwitchObj(int index)
		{
			if (m_switchObj != null)
			{
				m_switchObj.Switch(index);
			}
		}

		/// <summary>
		/// ユーザー指定により背景をすげ替える予約を設定する.
		/// </summary>
		/// <param name="src">Source.</param>
		/// <param name="dest">Dest.</param>
		public void SetReplace(DyConst.ePlace src, DyConst.ePlace dest)
		{
			// Remove comes first so Add does not throw for an existing key; the last setting wins.
			m_dicReplace.Remove(src);
			m_dicReplace.Add(src, dest);
		}

		/// <summary>
		/// ユーザーのすげ替え設定をクリアする.
		/// </summary>
		public void ClearReplace()
		{
			m_dicReplace.Clear();
		}

		/// <summary>
		/// 指定のインデックス以外の画像を非アクティブにする.
		/// </summary>
		/// <param name="index">Index.</param>
		private void EnablePicture(int index)
		{
			for (int i = 0; i < m_pictureImage.Length; i++)
			{
				m_pictureImage[i].gameObject.SetActive(i == index);
			}
		}

		/// <summary>
		/// フェードインする背景画像を表示する.
		/// </summary>
		/// <param name="tex">Tex.</param>
		/// <param name="pos">Position.</param>
		/// <param name="second">Second.</param>
		public void FadeInPicture(Texture tex, Vector2 pos, float second)
		{
			// Picture mode hides the model, filter and loop SE.
			this.SetModelActive(false);
			this.SetPictureActive(true);

			this.EnablePicture(0);
			m_pictureImage[0].texture = tex;
			// Fades image 0 from its current colour to alpha 1, while its position jumps at once.
			m_fade[0].Fade(second, 1.0f);
			m_fade[0].SetPos(pos);
		}

		/// <summary>
		/// フェードアウトする.
		/// </summary>
		/// <param name="second">Second.</param>
		public void FadeOutPicture(float second)
		{
			this.SetModelActive(false);
			this.SetPictureActive(true);
			// Image 0 disables itself when alpha reaches 0; the canvas stays active.
			m_fade[0].Fade(second, 0.0f);
		}

		/// <summary>
		/// 背景画像が出ていた際に新テクスチャに画面を更新しながらフェードする.
		/// </summary>
		/// <param name="tex">Tex.</param>
		/// <param name="pos">Position.</param>
		/// <param name="second">Second.</param>
		public void CrossFadePicture(Texture tex, Vector2 pos, float second)
		{
			// With the canvas hidden there is nothing to cross from, so this becomes a plain
			// fade-in.
			if (!m_backPictureCanvas.activeSelf)
			{
				this.FadeInPicture(tex, pos, second);
				return;
			}

			m_pictureImage[1].gameObject.SetActive(true);
			m_pictureImage[1].texture = tex;
			// Image 1 fades from transparent to opaque over image 0, which keeps its colour.
			m_fade[1].Fade(second, new Color(1, 1, 1, 0), new Color(1, 1, 1, 1));
			m_fade[1].callback = this.EndCrossFadePicture;
			m_fade[1].SetPos(pos);
		}

		/// <summary>
		/// クロスフェードが完了したら完了前の絵を破棄する.
		/// </summary>
		/// <param name="fp">Fp.</param>
		private void EndCrossFadePicture(FadePicture fp)
		{
			// Hands the new texture and position to image 0, which is still opaque, then hides
			// image 1 so the next crossfade can reuse it.
			m_pictureImage[0].texture = m_pictureImage[1].texture;
			m_fade[0].SetPos(m_pictureImage[1].rectTransform.anchoredPosition);
			m_pictureImage[1].texture = null;
			m_pictureImage[1].gameObject.SetActive(false);
		}

		/// <summary>
		/// 移動する.
		/// </summary>
		/// <param name="pos">Position.</param>
		/// <param name="second">Second.</param>
		public void MovePicture(Vector2 pos, float second)
		{
			// Only image 0 moves, starting from its current anchored position.
			m_fade[0].Move(second, pos);
		}

		private void UpdateFade()
		{
			// Fades and moves pause while the canvas is hidden.
			if (!m_backPictureCanvas.activeSelf)
			{
				return;
			}
			for (int i = 0; i < m_fade.Length; i++)
			{
				m_fade[i].Update();
			}
		}

		/// <summary>
		/// 背景の位置移動.
		/// </summary>
		/// <param name="_pos">Position.</param>
		public void SetPlacePos(Vector3 _pos)
		{
			if (m_obj != null)
			{
				m_obj.transform.position = _pos;
			}
		}

		public string GetPlaceEnumName(DyConst.ePlace place)
		{
			if (place == DyConst.ePlace.NONE)
			{
				// NONE is answered without the settings; other places index placeName by enum
				// value, so the list must follow ePlace order and m_setting must be loaded.
				return "NONE";
			}
			return m_setting.placeName[(int)place];
		}

		/// <summary>
		/// Drives one RawImage's colour fade and anchored-position move, each over its own time,
		/// advanced by Update.
		/// </summary>
		private class FadePicture
		{
			private RawImage m_image;

			private RectTransform m_rectTrans;

			private Vector2 m_startPos;
			private Vector2 m_endPos;
			private float m_currentPosTime;
			private float m_targetPosTime;
			private bool m_isBusyMove;

			private Color m_startColor = Color.white;
			private Color m_endColor = Color.white;
			private Color m_currentColor = Color.white;
			private float m_currentTime;
			private float m_targetTime;
			private bool m_isBusyFade;

			public FadePicture(RawImage image)
			{
				// Starts as transparent white, so the first fade-in rises from alpha 0.
				var color = new Color(1, 1, 1, 0);
				m_startColor = m_endColor = m_currentColor = color;
				m_image = image;
				m_rectTrans = m_image.transform as RectTransform;
			}

			public System.Action<FadePicture> callback { private get; set; }

			public void Update()
			{
				if (m_isBusyFade)
				{
					m_currentTime += LanbeTix.TimeWrapper.deltaTime;
					var rate = m_currentTime / m_targetTime;
					// Finishes at 99.5%: with a 1 s fade, an elapsed 0.996 s snaps rate to 1,
					// disables a fully transparent image and fires the callback.
					if (0.995f <= rate)
					{
						rate = 1;
						if (m_endColor.a <= 0)
						{
							m_image.enabled = false;
						}
						if (callback != null)
						{
							callback(this);
						}
						m_isBusyFade = false;
					}
					m_currentColor = Color.Lerp(m_startColor, m_endColor, rate);
					m_image.color = m_currentColor;
				}

				if (m_isBusyMove)
				{
					m_currentPosTime += LanbeTix.TimeWrapper.deltaTime;
					var posRate = m_currentPosTime / m_targetPosTime;
					if (0.995f <= posRate)
					{
						posRate = 1;
						m_isBusyMove = false;
					}
					m_rectTrans.anchoredPosition = Vector2.Lerp(m_startPos, m_endPos, posRate);
				}
			}

			/// <summary>
			/// フェードさせる.
			/// </summary>
			/// <param name="time">Time.</param>
			/// <param name="targetAlpha">Target alpha.</param>
			public void Fade(float time, float targetAlpha)
			{
				// Keeps the current RGB and changes only alpha.
				var end = m_currentColor;
				end.a = targetAlpha;
				this.Fade(time, m_currentColor, end);
			}

			/// <param name="time">Time.</param>
			/// <param name="start">Start.</param>
			/// <param name="end">End.</param>
			public void Fade(float time, Color start, Color end)
			{
				//0以下なら即終了.
				if (time <= 0)
				{
					// Zero or negative time applies end at once and calls the callback
					// synchronously.
					m_currentColor = end;
					m_startColor = end;
					m_endColor = end;
					m_currentTime = time;
					m_targetTime = time;
					m_image.color = end;
					if (end.a <= 0)
					{
						m_image.enabled = false;
					}
					else
					{
						m_image.enabled = true;
					}

					if (callback != null)
					{
						callback(this);
					}
					m_isBusyFade = false;
					return;
				}

				//セットして完了.
				m_currentColor = start;
				m_startColor = start;
				m_endColor = end;
				m_currentTime = 0;
				m_targetTime = time;

				m_image.color = m_currentColor;
				m_image.enabled = true;
				m_isBusyFade = true;
			}

			public void SetPos(Vector2 pos)
			{
				this.Move(0, pos);
			}

			public void Move(float time, Vector2 start, Vector2 end)
			{
				// Zero or negative time jumps to end and stops any move.
				if (time <= 0)
				{
					m_rectTrans.anchoredPosition = end;
					m_startPos = end;
					m_endPos = end;
					m_currentPosTime = time;
					m_targetPosTime = time;
					m_isBusyMove = false;
					return;
				}

				m_rectTrans.anchoredPosition = start;
				m_startPos = start;
				m_endPos = end;
				m_currentPosTime = 0;
				m_targetPosTime = time;
				m_isBusyMove = true;
			}

			public void Move(float time, Vector2 end)
			{
				// Starts from the present anchored position, so a move in progress restarts from
				// where it is.
				this.Move(time, m_rectTrans.anchoredPosition, end);
			}
		}

		/// <summary>
		/// Hook on children of a loaded model: Load runs after the model is activated and Unload
		/// before its bundle is released, each awaited in sequence.
		/// </summary>
		public abstract class CustomSetting : MonoBehaviour
		{
			public abstract IEnumerator Load();

			public abstract IEnumerator Unload();
		}
	}
}
