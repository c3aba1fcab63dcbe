/*
 * One row of the profile tab. On layout init, it loads a title image UV rect for every ProfileType
 * name. On UpdateDisp, it picks the rect for this row's profileType and looks up the row's text
 * for the character in the day message bank. The same type value chooses both the image index and
 * the message label.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using LanbeTix.Gfx;
using LanbeTix;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// プロフィールタブのプロフィールリストアイテム
	/// </summary>
	public class PrflProfileItem : UIObject
	{
		[SerializeField]
		private RawImageEx m_uiTitle;
		[SerializeField]
		private Text m_uiContent;

		// テクスチャ関連
		private Rect[] m_titleUVs;

		// プロフィール項目の種類
		public PrflConst.ProfileType profileType;

		public override bool InitializeFromLayout( Layout layout, TexUVListManager uvMan )
		{
			base.InitializeFromLayout( layout, uvMan );

			// タイトル画像
			const string TITLE_IMAGE = "prf_list_name_{0:D2}";
			// The capacity leaves room for the formatted number in addition to the pattern text.
			StringBuilder sb = new StringBuilder( TITLE_IMAGE.Length + 8 );
			// Creates one slot per enum name, Num included, so indexing by any ProfileType value
			// stays within the array.
			this.m_titleUVs = new Rect[System.Enum.GetNames( typeof(PrflConst.ProfileType) ).Length];
			for( int i = 0; i < this.m_titleUVs.Length; i++ ) {
				sb.Clear();
				// Image numbers start at 1, so index 0 (BirthDay) loads prf_list_name_01 and index
				// 4 (Personality) loads prf_list_name_05.
				sb.AppendFormat( TITLE_IMAGE, i + 1 );
				TexUVData uvData = uvMan.GetUVData( sb.ToString() );
				// A missing image gives a zero-size rect rather than leaving the slot empty, so
				// UpdateDisp can assign it without checking.
				this.m_titleUVs[i] = ( uvData != null )
											? LayoutUGUIUtility.MakeUnityUVRect( uvData )
											: new Rect( 0.0f, 0.0f, 0.0f, 0.0f );
			}

			return true;
		}

		public CharacterData charaData { get; set; }

		public string GetProfileTypeContent( PrflConst.ProfileType type )
		{
			// Without a character or the day bank, the content is empty.
			if( this.charaData != null && MessageManager.Instance.IsExistBank( "day" ) ) {
				MessageBank bank = MessageManager.Instance.GetBank( "day" );
				string message = string.Empty;
				switch( type ) {
					case PrflConst.ProfileType.BirthDay:
						// Each label ends with the character ID padded to at least two digits: ID
						// 7 gives BIRTHDAY_07 and ID 123 gives BIRTHDAY_123.
						return bank.GetMessageByLabel( string.Format( "BIRTHDAY_{0:D2}", this.charaData.id ), 0 );
					case PrflConst.ProfileType.Measurements:
						return bank.GetMessageByLabel( string.Format( "MEASUREMENTS_{0:D2}", this.charaData.id ), 0 );
					case PrflConst.ProfileType.Favorite:
						return bank.GetMessageByLabel( string.Format( "FAVORITE_{0:D2}", this.charaData.id ), 0 );
					case PrflConst.ProfileType.Hateful:
						return bank.GetMessageByLabel( string.Format( "HATEFUL_{0:D2}", this.charaData.id ), 0 );
					case PrflConst.ProfileType.Personality:
						return bank.GetMessageByLabel( string.Format( "PERSONALITY_{0:D2}", this.charaData.id ), 0 );
				}
			}
			return string.Empty;
		}

		public void UpdateDisp()
		{
			if( this.m_uiTitle != null ) {
				// Relies on InitializeFromLayout having run first, because m_titleUVs is created
				// only there.
				this.m_uiTitle.uvRect = this.m_titleUVs[(int)this.profileType];
			}
			if( this.m_uiContent != null ) {
				this.m_uiContent.text = this.GetProfileTypeContent( this.profileType );
			}
		}
	}
}
