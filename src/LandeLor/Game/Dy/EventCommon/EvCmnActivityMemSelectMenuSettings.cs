/*
 * Serialized settings for the member selection menu: member limit, message bank, logo texture,
 * area name, transition target and one asset name.
 */
using System;
using UnityEngine;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy.EventCommon
{
	public class EvCmnActivityMemSelectMenuSettings : ScriptableObject
	{
		[Header("最大メンバー")]
		public int MemberMax;

		[Header("メッセージバンク")]
		public string MessageBank;

		[Header("ロゴテクスチャ名")]
		public string TitleLogoImgName;

		[Header("特効パラメータ取得用のエリア名")]
		public string RequestAreaName;

		[Header("遷移先")]
		public string NextTransitionName;

		[Header("残りレア宝箱確定回数の表示Asset")]
		public string UIAssetFixedRareBoxNum;

		/// <summary>
		/// Both fixed rare box and wonder chance effects map to the same asset. Any other effect
		/// returns UNDEFINED.
		/// </summary>
		public UIAssetManager.Type GetUIAssetTeamEffect(EvCmnActivityMemSelectExt.eTeamEffect _e)
		{
			string text = null;
			switch (_e)
			{
			case EvCmnActivityMemSelectExt.eTeamEffect.FixedRareBoxNum:
			case EvCmnActivityMemSelectExt.eTeamEffect.WonderChanceNum:
				text = UIAssetFixedRareBoxNum;
				break;
			}
			if (text != null)
			{
				return EvCmnUtil.ToUIAssetType(text);
			}
			return UIAssetManager.Type.UNDEFINED;
		}
	}
}
