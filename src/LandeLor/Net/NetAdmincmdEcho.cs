/*
 * Calls the "admincmd/echo" endpoint with fixed test data. DoRequest adds one number, then a
 * three-row array of two ints and a string, then a two-row int array, and sends them.
 * AnalyzeResult reads back one long and two arrays of the same shapes into local variables only,
 * so nothing is kept. enableSequence is set to false in the constructor.
 */
using System.Collections.Generic;
using LanbeTix;
using LanbeTix.Net;

namespace LandeLor.Net
{
	/// <summary>
	/// 管理コマンド実行結果の返却
	/// </summary>
	public class NetAdmincmdEcho : NetBase
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public NetAdmincmdEcho() : base( "admincmd/echo" )
		{
			enableSequence = false;
		}

		/// <summary>
		/// 通信を始める
		/// </summary>
		protected override void DoRequest()
		{
			// パラメータを追加していくのだ

			// param1
			AddParam( 1234 );

			// param2
			List<object> list2 = AddArray();
			// Rows are built for i = 0 to 2, giving (2000, 3000, "param4-0") through (2002, 3002,
			// "param4-2").
			for ( int i = 0; i < 3; ++i )
			{
				List<object> element = AddArrayElement( list2 );
				element.Add( 2000 + i );		// (i)0
				element.Add( 3000 + i );		// (i)1
				element.Add( "param4-" + i );	// (s)2
			}

			// param3
			List<object> list3 = AddArray();
			// Gives the rows (5000, 6000) and (5001, 6001).
			for ( int i = 0; i < 2; ++i )
			{
				List<object> element = AddArrayElement( list3 );
				element.Add( 5000 + i );		// (i)0
				element.Add( 6000 + i );		// (i)1
			}

			// 送信するんだぜ
			base.DoRequest();
		}

		/// <summary>
		/// 解析
		/// </summary>
		protected override bool AnalyzeResult()
		{
			// The base analysis runs first. The Next calls below must then follow the reply's
			// field order: one long, then the three-column array, then the two-column array.
			base.AnalyzeResult();
			
			// 解析
			long value;
			{
				// value
				value = NextResultValue<long>( 0L );
			}

			// リストの取得
			Dictionary<object, object> list0 = NextResultArray();

			// リスト分回すのだ
			for ( int i = 0; i < list0.Count; ++i )
			{
				// 解析
				Dictionary<object, object> element0 = GetArrayElement( list0, i );
				long value0 = GetElementValue<long>( element0, 0 );
				long value1 = GetElementValue<long>( element0, 1 );
				string value2 = GetElementValue<string>( element0, 2 );
			}

			// リストの取得
			Dictionary<object, object> list1 = NextResultArray();

			// リスト分回すのだ
			for ( int i = 0; i < list1.Count; ++i )
			{
				// 解析
				Dictionary<object, object> element1 = GetArrayElement( list1, i );
				long value0 = GetElementValue<long>( element1, 0 );
				long value1 = GetElementValue<long>( element1, 1 );
			}

			// Always reports success, whatever the parsed values were.
			return true;
		}
	}
}
