/*
 * Holds a model object and classifies it. Setting modelObj clears both views, keeps the object as
 * a TexHandle if it is one, and otherwise looks for a DyPlayer component when it is a GameObject.
 * Any other object leaves both views null, and isPlayer is then false.
 */
using UnityEngine;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy {
	/// <summary>
	/// ガチャ一覧用モデル情報.
	/// </summary>
	public class GchTpGachaListModelInfo {
		object m_object;
		DyPlayer m_player;
		TexHandle m_texHandle;

		/// <summary>
		/// モデルの設定.
		/// </summary>
		public object modelObj {
			get { return m_object; }
			set {
				m_object = value;
				m_player = null;
				m_texHandle = null;

				if (m_object != null) {
					m_texHandle = m_object as TexHandle;
					// The TexHandle check comes first, so the GameObject path runs only for
					// objects that are not textures.
					if (m_texHandle == null) {
						GameObject go = (m_object as GameObject);
						if (go != null) {
							m_player = go.GetComponent<DyPlayer>();
						}
					}
				}
			}
		}

		/// <summary>
		/// モデルのプレイヤー情報.
		/// </summary>
		public DyPlayer player {
			get { return m_player; }
		}

		/// <summary>
		/// モデルのテクスチャ情報.
		/// </summary>
		public TexHandle texHandle {
			get { return m_texHandle; }
		}

		/// <summary>
		/// プレイヤー判定.
		/// </summary>
		public bool isPlayer {
			get { return (m_player != null); }
		}
	}
}
