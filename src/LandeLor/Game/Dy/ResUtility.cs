/*
 * Holds result-screen constants and helpers that draw a number with one image per digit.
 * SetupNumberImages collects the digit and comma images under a root, ordered right to left.
 * SetNumber then writes a value into those images, lowest digit first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;


namespace LandeLor.Game.Dy
{
	/// <summary>
	/// リザルト系で用いる定数
	/// </summary>
	public class ResConst
	{
		//	キャラ用-------------------------------
		public enum CharaParam
		{
			Level = 0,
			Attack,
			Defense,
			Evasion,
			Num,
			Illegal,
		}
		public const int RESULT_C_CHARA_VOICE_ID	= 84;	//	リザルトCの時のボイスのID
		public const int RESULT_B_CHARA_VOICE_ID	= 83;	//	リザルトBの時のボイスのID
		public const int RESULT_A_CHARA_VOICE_ID	= 82;	//	リザルトAの時のボイスのID
		public const int RESULT_S_CHARA_VOICE_ID	= 81;	//	リザルトSの時のボイスのID
		//-----------------------------------------
	}


	/// <summary>
	/// リザルトユーティリティ
	/// </summary>
	public class ResUtility
	{
		#region Define

		/// <summary>
		/// 数値用オブジェクトをセットアップする
		/// </summary>
		public static void SetupNumberImages( Transform numberObjRoot, List<RawImageEx> numbers, List<RawImageEx> commas = null )
		{
			if( numberObjRoot == null ){
				return;
			}
			if( numbers == null ){
				return;
			}

			//	初期化
			numbers.Clear();
			if( commas != null ){
				commas.Clear();
			}

			//	要素検索・格納
			for( int i = 0; i < numberObjRoot.childCount; i++ ){
				RawImageEx	img	= numberObjRoot.GetChild( i ).GetComponent<RawImageEx>();
				if( img != null ){
					// Children with _tc in their name are digits; every other RawImageEx child is
					// treated as a comma, and is dropped when no comma list is given.
					if( 0 <= img.name.IndexOf( "_tc" ) ){
						numbers.Add( img );
					}else{
						if( commas != null ){
							commas.Add( img );
						}
					}
				}
			}

			//	ソート
			numbers.Sort( delegate( RawImageEx x, RawImageEx y ) {
				// Sorting by descending local x puts the rightmost image first, so index 0 is the
				// ones digit; the difference is cast to int, so images less than one unit apart
				// compare as equal.
				return	( int )( y.transform.localPosition.x - x.transform.localPosition.x );
			} );
			if( commas != null ){
				commas.Sort( delegate( RawImageEx x, RawImageEx y ) {
					return	( int )( y.transform.localPosition.x - x.transform.localPosition.x );
				} );
			}
		}

		/// <summary>
		/// 数値の設定
		/// </summary>
		public static void SetNumber( int value, Rect[] uvList, RawImageEx[] numImgs, RawImageEx[] commmaImgs = null )
		{
			int	displayValue	= value;
			for( int i = 0; i < numImgs.Length; i++ ){
				//	最下位以外で残りの値が０の桁は非表示にする
				numImgs[ i ].enabled	= ( displayValue == 0 && i != 0 ) ? false : true;
				// uvList holds one rect per digit 0 to 9. For 12345 with six images, digits 5, 4,
				// 3, 2 and 1 go to images 0 to 4, and image 5 is hidden because the remaining
				// value is 0.
				numImgs[ i ].uvRect		= uvList[ displayValue % 10 ];
				// A comma sits before every third digit: at i = 3, comma 0 is shown only if digits
				// remain, so 12345 shows it and 999 does not.
				if( commmaImgs != null && 0 < i && ( i % 3 ) == 0 ){
					commmaImgs[ i / 3 - 1 ].enabled	= ( displayValue != 0 );
				}
				displayValue	/= 10;
			}
		}
		#endregion
	}
}
