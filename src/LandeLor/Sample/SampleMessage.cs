/*
 * A debug scene for loading a message table and browsing its entries. It loads the table in one of
 * three ways: from Resources, from a file path, or through MessageLoader's tutorial sheet. The
 * first two routes release the bank named "test" and clear mMsgBank before requesting, so the old
 * table disappears until the loader callback registers the new bytes under that same name. Once a
 * bank exists, OnGUI draws two wrap-around steppers for the row index and the column. It then
 * shows that cell's label and message.
 */
using System.Collections;
using UnityEngine;
using LanbeTix;
using LandeLor.Game.Common;
using LandeLor.Core;

namespace LandeLor.Sample
{
	/// <summary>
	/// メッセージ対訳のサンプル
	/// </summary>
	public class SampleMessage :MainSceneBase
	{
		/// <summary>
		/// Bank currently being browsed; null means nothing is loaded, and the browsing controls
		/// are hidden.
		/// </summary>
		MessageBank mMsgBank;
		int mIndex;
		int mColumn;
		[SerializeField]
		string resourcesPath;
		[SerializeField]
		string filePath;

		/// <summary>
		/// Sheet used by the MessageLoader route; its ToString() is also the name used to look the
		/// bank up afterwards.
		/// </summary>
		MessageLoader.eSheet mTargetSheet;

		protected override void DoAwake()
		{
			mIndex = 0;
			mColumn = 0;
			mMsgBank = null;
		}

		protected override void DoUpdateMain()
		{
			if (mMsgBank == null)
			{
				return;
			}
		}
		
		protected override void DoOnGUI()
		{
			GUILayout.BeginHorizontal();
			{
				if (GUILayout.Button("Load From Resource"))
				{
					Singleton<MessageManager>.Instance.ReleaseBank("test");
					mMsgBank = null;
					// The request only queues the path; Load() on the next line starts the work,
					// and LoadedResource runs when it finishes.
					SingletonMonoBehaviour<ResourcesManager>.Instance.Request(resourcesPath, LoadedResource);
					SingletonMonoBehaviour<ResourcesManager>.Instance.Load();
				}
				resourcesPath = GUILayout.TextField(resourcesPath, GUILayout.MinWidth(300));
			}
			GUILayout.EndHorizontal();

			GUILayout.BeginHorizontal();
			{
				if (GUILayout.Button("Load From File"))
				{
					Singleton<MessageManager>.Instance.ReleaseBank("test");
					mMsgBank = null;
					Singleton<FileLoader>.Instance.Request(filePath, LoadedFile);
					Singleton<FileLoader>.Instance.Load();
				}
				filePath = GUILayout.TextField(filePath, GUILayout.MinWidth(300));
			}
			GUILayout.EndHorizontal();

			if (GUILayout.Button("Load From MessageLoader"))
            {
				// The coroutine assigns mMsgBank only after MessageLoader stops loading, so the
				// browser stays as it was until then.
				StartCoroutine(Co_LoadAssetMessage());
			}

			GUILayout.Space(20);
			if (mMsgBank != null)
			{
				GUILayout.Label("Count : " + mMsgBank.count);
				mIndex = GUIIntValue(mIndex, mMsgBank.count);

				GUILayout.Label("Column : " + mMsgBank.columnCount);
				mColumn = GUIIntValue(mColumn, mMsgBank.columnCount);

				int fontSize = GUI.skin.label.fontSize;
				// The label font is scaled to 2.5% of the screen width (1080 px wide gives 27) and
				// restored two lines below, so other GUI keeps its size.
				GUI.skin.label.fontSize = (int)(Screen.width * 0.025f);
				GUI.Label(GUIUtil.PercentageRect(0, 40, 50, 10), mMsgBank.GetLabel(mIndex));
				GUI.Label(GUIUtil.PercentageRect(0, 50, 50, 50), mMsgBank.GetMessageByIndex(mIndex, mColumn));
				GUI.skin.label.fontSize = fontSize;
			}
			
		}
		
		/// <summary>
		/// Draws a row of step buttons around an editable number and returns the new value wrapped
		/// into 0..max-1. Text that fails to parse becomes 0. Going below zero jumps to max-1
		/// rather than wrapping modulo: with max 50, "&lt;&lt;" at 5 gives -5, then 49. Going at or
		/// past max resets to 0: "&gt;&gt;&gt;" at 45 gives 145, then 0.
		/// </summary>
		int GUIIntValue(int v, int max)
		{
			GUILayout.BeginHorizontal();
			if (GUILayout.Button("<<<")) v -= 100;
			if (GUILayout.Button("<<")) v -= 10;
			if (GUILayout.Button("<")) v--;
			string str = v.ToString();
			str = GUILayout.TextField(str, GUILayout.MinWidth(60));
			// The decrement buttons above change v before it is shown, so the text field displays
			// the stepped value; the increment buttons below apply after the parse.
			int.TryParse(str, out v);
			if (GUILayout.Button(">")) v++;
			if (GUILayout.Button(">>")) v += 10;
			if (GUILayout.Button(">>>")) v += 100;
			if (v < 0) v = max - 1;
			if (v >= max) v = 0;
			GUILayout.EndHorizontal();
			return v;
		}
		
		bool LoadedFile(FileResultObject fro)
		{
			mMsgBank = Singleton<MessageManager>.Instance.RegisterBank("test", fro.bytes);
			mIndex = 0;
			return true;
		}
		
		bool LoadedResource(FileResultObject fro)
		{
			TextAsset text = fro.unityObject as TextAsset;
			// The Resources route delivers a TextAsset, so its bytes are read through unityObject
			// rather than fro.bytes as in LoadedFile.
			mMsgBank = Singleton<MessageManager>.Instance.RegisterBank("test", text.bytes);
			mIndex = 0;
			return true;
		}

		IEnumerator Co_LoadAssetMessage()
		{
			mTargetSheet = MessageLoader.eSheet.tutorial;
			// Releasing first forces a fresh load of the sheet, even if it was already loaded.
			SingletonBehaviour<MessageLoader>.Instance.Release(mTargetSheet);
			SingletonBehaviour<MessageLoader>.Instance.Request(mTargetSheet);

			while(SingletonBehaviour<MessageLoader>.Instance.IsLoading)
            {
				yield return null;
            }

			mMsgBank = Singleton<MessageManager>.Instance.GetBank(mTargetSheet.ToString());
		}
	}
}
