/*
 * A sample scene that sends a JSON URL request through UrlRequestManager. The nested action
 * classes parse the response text: the base class extracts id, name and age, and the test subclass
 * adds method. Awake creates one action instance and registers the failure, timeout and retry
 * handlers for the URL buffer. Each press of the button sets the root path from rootUrl, queues
 * that same instance and begins the request. The coroutine then waits while the manager is
 * executing. The status labels read the state and request count of buffer 0.
 */
using System.Collections;
using UnityEngine;
using LitJson;
using LanbeTix;
using LanbeTix.Net;
using LandeLor.Core;

namespace LandeLor.Sample
{
	/// <summary>
	/// UrlRequestManagerのサンプルシーン
	/// </summary>
	public class SampleUrlReqeust : MainSceneBase
	{
		/// <summary>
		/// URL問合せ用のActionクラス
		/// </summary>
		private abstract class UrlAction_SampleBase : UrlRequestAction
		{
			public int id { get; private set; }
			public string name { get; private set; }
			public int age { get; private set; }

			protected UrlAction_SampleBase(string action)
				: base(action)
			{
			}

			protected JsonData resultJson { get; private set; }

			/// <summary>
			/// Parses resultText into resultJson and reads the three fields; returns true whatever
			/// the fields contain. Subclasses read further keys from resultJson after calling this.
			/// </summary>
			protected override bool AnalyzeResult()
			{
				resultJson = JsonMapper.ToObject(resultText);
				this.id = JsonUtil.GetInt(this.resultJson, "id");
				this.name = JsonUtil.GetString(this.resultJson, "name");
				this.age = JsonUtil.GetInt(this.resultJson, "age");
				return true;
			}
		}

		private class UrlAction_SampleTest1 : UrlAction_SampleBase
		{
			public UrlAction_SampleTest1()
				: base("json_test.php")
			{
			}

			public string method{get; private set;}

			protected override bool AnalyzeResult()
			{
				// Must run first, because resultJson is only set by the base parse.
				base.AnalyzeResult();
				
				this.method = JsonUtil.GetString(base.resultJson, "method");
				return true;
			}
		}
		
		/// <summary>
		/// URLの取得先を同時に変えられるので、テストには便利です。
		/// </summary>
		public string rootUrl;

		UrlAction_SampleTest1 mUrlAction;

		protected override void DoAwake()
		{
			// Created once and reused; every request queues this same instance, so its parsed
			// fields reflect the latest response.
			mUrlAction = new UrlAction_SampleTest1();
			UrlRequestManager.Instance.SetCallback(UrlRequestManager.BufferId.URL, CallbackFailed, CallbackTimeOut, CallbackRetry);
		}

		protected override void DoOnGUI()
		{
			rootUrl = GUI.TextField(GUIUtil.PercentageRect(0, 0, 100, 10), rootUrl);

			// 通信開始
			if(GUI.Button(GUIUtil.PercentageRect(0, 10, 20, 10), "通信開始"))
			{
				StartCoroutine(Co_Connecting());
			}

			// 通信ステータス表示
			GUI.Label(GUIUtil.PercentageRect(0, 90, 100, 5), UrlRequestManager.Instance.GetState(0).ToString());
			GUI.Label(GUIUtil.PercentageRect(0, 95, 100, 5), "Request : " + UrlRequestManager.Instance.GetRequestCount(0));
		}

		IEnumerator Co_Connecting()
		{
			// The root path is read from the text field at each start, so editing rootUrl between
			// presses changes the target.
			UrlRequestManager.Instance.SetRootPath(UrlRequestManager.BufferId.URL, this.rootUrl);
			UrlRequestManager.Instance.AddRequest(this.mUrlAction);
			UrlRequestManager.Instance.BeginRequest();

			while (UrlRequestManager.Instance.IsExecuting())
			{
				yield return null;
			}
		}

		/// <summary>
		/// 通信:タイムアウト時に実行する処理
		/// </summary>
		void CallbackTimeOut(UrlRequest req)
		{
		}

		/// <summary>
		/// 通信:見事に失敗＆リトライじゃねぇ！ 時に実行する処理
		/// </summary>
		void CallbackFailed(UrlRequest request)
		{
		}

		/// <summary>
		/// 通信:リトライ毎に実行する処理
		/// </summary>
		void CallbackRetry(UrlRequest request)
		{
		}
	}
}
