using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;
using LanbeTix;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// ドラマスケジューラ. 追加コマンド
	/// </summary>
	public partial class DyEventScheduler : MonoBehaviour
	{
		/// <summary>
		/// 指定の追加音声再生終了待ち.
		/// </summary>
		public partial class WaitExtraSE : SchedulerBase
		{
			public override bool IsCoroutine { get { return true; } }
		}


		/// <summary>
		/// 指定の追加音声再生停止.
		/// </summary>
		public class StopExtraSE : SchedulerBase
		{
			/// <summary>
			/// 再生を停止するSEチャンネル番号.
			/// </summary>
			private int m_channel;

			/// <summary>
			/// コンストラクタ.
			/// </summary>
			/// <param name="channel">指定SEチャンネル.</param>
			public StopExtraSE(int channel)
			{
				m_channel = channel;
			}

			/// <summary>
			/// コンストラクタ.
			/// </summary>
			/// <param name="param">コマンドのRootノードの属性値</param>
			public StopExtraSE(string[] param) : this(
				int.Parse(param[0])
			)
			{ }

			/// <summary>
			/// Executeの実行処理.
			/// </summary>
			/// <param name="es">スケジューラ本体のインスタンス.</param>
			public override void Execute(DyEventScheduler es)
			{
				GameSound.StopExtraSE(m_channel);
			}
		}


		/// <summary>
		/// 指定時間待つ.(ストーリータイトルを表示する.)
		/// </summary>
		public class WaitStoryTitle : SchedulerBase
		{
			/// <summary>
			/// 待つ秒数.
			/// </summary>
			private float m_second;

			/// <summary>
			/// コンストラクタ.
			/// </summary>
			/// <param name="second">表示する時間.</param>
			public WaitStoryTitle(float second)
			{
				m_second = second;
			}

			/// <summary>
			/// コンストラクタ.
			/// </summary>
			/// <param name="param">コマンドのRootノードの属性値</param>
			public WaitStoryTitle(string[] param) : this(
				float.Parse(param[0])
			)
			{ }

			/// <summary>
			/// 初期化処理.
			/// </summary>
			/// <param name="es">スケジューラ本体のインスタンス.</param>
			public override bool Initialize(DyEventScheduler es)
			{
				es.m_isUseStoryTitle = true;
				// This returns true, whereas the registration-only commands in this class
				// (SetCharacterCostume, LoadCharacterLow, SetFixWeapon, SetFlyUnit) return false.
				return true;
			}

			public override IEnumerator ExecuteCoroutine(DyEventScheduler es)
			{
				// Fade is called with 0.0f for both arguments before the title enters. The
				// matching call after the title uses EFFECT_FRONT_OFFSET and 1.0f.
				GameManager.Instance.fullscreenFader.Fade( 0.0f, 0.0f );

				// SetActivePlaceModel returns the previous state. It is kept in bak and handed
				// back at the end, so a place model that was already hidden stays hidden.
				bool bak = DyScene.Instance.SetActivePlaceModel(false);
				// The camera filter is switched off here. After the fade it is switched back on
				// unconditionally, whatever its state was before the title.
				DyScene.Instance.SchoolManager.CameraFilter.SetActive(false);

				// SetStoryTitle runs before Enter, so the title is filled in before the entry
				// animation starts.
				es.SetStoryTitle();
				es.m_storyTitleUI.Enter();

				// BGMを止める.
				DyScene.Instance.StopBGM(0.0f);

				// 表示アニメーション終了待ち.
				while( es.m_storyTitleUI.IsPlaying )
				{
					yield return null;
				}

				// 演出指定秒数待つ.
				var startTime = TimeWrapper.time;
				// The hold is timed with TimeWrapper.time, starting after the entry animation
				// ends. Example: m_second = 3.0 keeps the title up for about 3 seconds unless a
				// tap skip comes first. An m_second of 0 or less skips the hold entirely.
				while( ( TimeWrapper.time - startTime ) < m_second )
				{
					yield return null;
					// The skip check comes after the yield. A positive hold therefore always lasts
					// at least one frame before a tap can end it.
					if( es.IsTapSkip() == true )
					{
						// Breaking here cuts short only the remaining hold. The leave animation
						// and the fade below still run.
						break;
					}
				}

				es.m_storyTitleUI.Leave();

				// 非表示アニメーション終了待ち.
				while( es.m_storyTitleUI.IsPlaying )
				{
					yield return null;
				}
				// Restoring the camera filter and place model waits until this fade reports
				// isFading as false.
				GameManager.Instance.fullscreenFader.Fade(DyEventScheduler.EFFECT_FRONT_OFFSET, 1.0f);
				while (GameManager.Instance.fullscreenFader.isFading)
				{
					yield return null;
				}
				DyScene.Instance.SchoolManager.CameraFilter.SetActive(true);
				DyScene.Instance.SetActivePlaceModel(bak);
			}

			public override bool IsCoroutine { get { return true; } }
		}


		/// <summary>
		/// 指定時間待つ.(プリンセスタイトルを表示する.)
		/// </summary>
		public class WaitPrincessTitle : SchedulerBase
		{
			/// <summary>
			/// 章.
			/// </summary>
			private int m_episode;

			/// <summary>
			/// 部.
			/// </summary>
			private int m_part;

			/// <summary>
			/// 待つ秒数.
			/// </summary>
			private float m_second;

			/// <summary>
			/// コンストラクタ.
			/// </summary>
			/// <param name="episode">章.</param>
			/// <param name="part">部.</param>
			/// <param name="second">表示する時間.</param>
			public WaitPrincessTitle(int episode, int part, float second)
			{
				m_episode = episode;
				m_part = part;
				m_second = second;
			}

			/// <summary>
			/// コンストラクタ.
			/// </summary>
			/// <param name="param">コマンドのRootノードの属性値</param>
			public WaitPrincessTitle(string[] param) : this(
				int.Parse(param[0]),
				int.Parse(param[1]),
				float.Parse(param[2])
			)
			{ }

			/// <summary>
			/// 初期化処理.
			/// </summary>
			/// <param name="es">スケジューラ本体のインスタンス.</param>
			public override bool Initialize(DyEventScheduler es)
			{
				es.m_isUsePrincessTitle = true;
				return true;
			}

			/// <summary>
			/// Unlike WaitStoryTitle, this command touches neither the fullscreen fader, the camera
			/// filter nor the place model.
			/// </summary>
			public override IEnumerator ExecuteCoroutine(DyEventScheduler es)
			{
				// Episode and part are set before Enter, so the entry animation starts with the
				// numbers already in place.
				es.m_princessTitleUI.SetNumber(m_episode, m_part);
				es.m_princessTitleUI.Enter();

				// BGMを止める.
				DyScene.Instance.StopBGM(0.0f);

				GameSound.PlayJingle(1006);

				// 表示アニメーション終了待ち.
				while( es.m_princessTitleUI.IsPlaying )
				{
					yield return null;
				}

				// 演出指定秒数待つ.
				var startTime = TimeWrapper.time;
				// Same hold rule as WaitStoryTitle: m_second seconds of TimeWrapper.time or a tap
				// skip, checked only after each yield.
				while( ( TimeWrapper.time - startTime ) < m_second )
				{
					yield return null;
					if( es.IsTapSkip() == true )
					{
						break;
					}
				}

				es.m_princessTitleUI.Leave();

				// 非表示アニメーション終了待ち.
				while( es.m_princessTitleUI.IsPlaying )
				{
					yield return null;
				}
			}

			public override bool IsCoroutine { get { return true; } }
		}


		/// <summary>
		/// プリンセスのとびらを開ける.
		/// </summary>
		public class OpenPrincessDoor : SchedulerBase
		{
			/// <summary>
			/// コンストラクタ.
			/// </summary>
			public OpenPrincessDoor()
			{
			}

			/// <summary>
			/// コンストラクタ.
			/// </summary>
			/// <param name="param">コマンドのRootノードの属性値</param>
			public OpenPrincessDoor(string[] param)
			{
			}

			/// <summary>
			/// 初期化処理.
			/// プリンセスの扉をロードする.
			/// </summary>
			/// <param name="es">スケジューラ本体のインスタンス.</param>
			public override bool Initialize(DyEventScheduler es)
			{
				// Both OpenPrincessDoor and ClosePrincessDoor set this flag, so a script
				// containing either one marks the door as used.
				es.m_isUsePrincessDoor = true;
				return true;
			}

			/// <summary>
			/// Executeの実行処理.
			/// </summary>
			/// <param name="es">スケジューラ本体のインスタンス.</param>
			public override void Execute(DyEventScheduler es)
			{
				// Execute returns right after calling Open. Waiting for the movement is left to
				// WaitPrincessDoor.
				es.m_princessDoor.Open();
			}
		}


		/// <summary>
		/// プリンセスのとびらを閉める.
		/// </summary>
		public class ClosePrincessDoor : SchedulerBase
		{
			/// <summary>
			/// コンストラクタ.
			/// </summary>
			public ClosePrincessDoor()
			{
			}

			/// <summary>
			/// コンストラクタ.
			/// </summary>
			/// <param name="param">コマンドのRootノードの属性値</param>
			public ClosePrincessDoor(string[] param)
			{
			}

			/// <summary>
			/// 初期化処理.
			/// プリンセスの扉をロードする.
			/// </summary>
			/// <param name="es">スケジューラ本体のインスタンス.</param>
			public override bool Initialize(DyEventScheduler es)
			{
				es.m_isUsePrincessDoor = true;
				return true;
			}

			/// <summary>
			/// Executeの実行処理.
			/// </summary>
			/// <param name="es">スケジューラ本体のインスタンス.</param>
			public override void Execute(DyEventScheduler es)
			{
				es.m_princessDoor.Close();
			}
		}


		/// <summary>
		/// プリンセスのとびらが移動するまで待つ.
		/// </summary>
		public class WaitPrincessDoor : SchedulerBase
		{
			/// <summary>
			/// コンストラクタ.
			/// </summary>
			public WaitPrincessDoor()
			{
			}

			/// <summary>
			/// コンストラクタ.
			/// </summary>
			/// <param name="param">コマンドのRootノードの属性値</param>
			public WaitPrincessDoor(string[] param)
			{
			}

			/// <summary>
			/// 主たる実行処理.
			/// </summary>
			/// <param name="es">スケジューラ本体のインスタンス.</param>
			public override IEnumerator ExecuteCoroutine(DyEventScheduler es)
			{
				// WaitPrincessDoor sets no flag of its own and reads m_princessDoor directly. It
				// finishes at once if the door is not moving.
				while( es.m_princessDoor.IsMove )
				{
					yield return null;
				}
			}

			public override bool IsCoroutine { get { return true; } }
		}


		/// <summary>
		/// ドラマ用2D背景画像をフェードイン表示する.
		/// </summary>
		public class FadeInBack2D : SchedulerBase
		{
			/// <summary>
			/// 表示するテクスチャの位置.
			/// </summary>
			private Vector3 m_pos;

			/// <summary>
			/// 表示する画像のインデックス.
			/// </summary>
			private int m_index;

			/// <summary>
			/// 画像をフェードインさせるのにかかる時間.
			/// </summary>
			private float m_second;

			/// <summary>
			/// コンストラクタ.
			/// </summary>
			/// <param name="index">表示する画像のインデックス.</param>
			/// <param name="second">フェードインにかかる時間.</param>
			/// <param name="pos">表示する画像の位置.</param>
			public FadeInBack2D(int index, float second, Vector3 pos)
			{
				m_index = index;
				m_second = second;
				m_pos = pos;
			}

			/// <summary>
			/// コンストラクタ.
			/// </summary>
			/// <param name="param">コマンドのRootノードの属性値</param>
			public FadeInBack2D(string[] param) : this(
				Int32.Parse( param[0] ),
				Single.Parse( param[1] ),
				ParseVector3( param[2] ) )
			{ }

			/// <summary>
			/// 処理の本体.
			/// </summary>
			/// <param name="es">スケジューラ本体のインスタンス.</param>
			private void DoExecute(DyEventScheduler es, float second)
			{
				// m_index must be a valid index into es.m_textureList. The lookup happens when the
				// command executes, not when it is constructed.
				var texture = es.m_textureList[m_index];

				DyScene.Instance.SchoolManager.FadeInPicture(texture, m_pos, second);
			}

			/// <summary>
			/// Executeの実行処理.
			/// </summary>
			/// <param name="es">スケジューラ本体のインスタンス.</param>
			public override void Execute(DyEventScheduler es)
			{
				DoExecute(es, m_second);
			}

			/// <summary>
			/// Skipの実行処理.
			/// </summary>
			/// <param name="es">スケジューラ本体のインスタンス</param>
			public override void Skip(DyEventScheduler es)
			{
				// Skip reuses DoExecute with 0.0f seconds instead of m_second. The skipped and
				// normal paths differ only in duration.
				DoExecute(es, 0.0f);
			}

			/// <summary>
			/// スキップ可能か.
			/// </summary>
			public override eType GetSkipType { get { return eType.Always; } }
		}


		/// <summary>
		/// ドラマ用2D背景画像をフェードアウトさせる.
		/// </summary>
		public class FadeOutBack2D : SchedulerBase
		{
			/// <summary>
			/// 画像をフェードアウトさせるのにかかる時間.
			/// </summary>
			private float m_second;

			/// <summary>
			/// コンストラクタ.
			/// </summary>
			/// <param name="second">フェードアウトにかかる時間.</param>
			public FadeOutBack2D(float second)
			{
				m_second = second;
			}

			/// <summary>
			/// コンストラクタ.
			/// </summary>
			/// <param name="param">コマンドのRootノードの属性値</param>
			public FadeOutBack2D(string[] param)
				: this(
					Single.Parse(param[0] )
			)
			{ }

			/// <summary>
			/// 処理の本体.
			/// </summary>
			/// <param name="es">スケジューラ本体のインスタンス.</param>
			private void DoExecute(DyEventScheduler es, float second)
			{
				DyScene.Instance.SchoolManager.FadeOutPicture(second);
			}

			/// <summary>
			/// Executeの実行処理.
			/// </summary>
			/// <param name="es">スケジューラ本体のインスタンス.</param>
			public override void Execute(DyEventScheduler es)
			{
				DoExecute(es, m_second);
			}

			/// <summary>
			/// Skipの実行処理.
			/// </summary>
			/// <param name="es">スケジューラ本体のインスタンス</param>
			public override void Skip(DyEventScheduler es)
			{
				DoExecute(es, 0.0f);
			}

			/// <summary>
			/// スキップ可能か.
			/// </summary>
			public override eType GetSkipType { get { return eType.Always; } }
		}


		/// <summary>
		/// ドラマ用2D背景画像をクロスフェードさせる.
		/// </summary>
		public class CrossFadeBack2D : SchedulerBase
		{
			/// <summary>
			/// 表示するテクスチャの位置.
			/// </summary>
			private Vector3 m_pos;

			/// <summary>
			/// 表示する画像のインデックス.
			/// </summary>
			private int m_index;

			/// <summary>
			/// 画像をクロスフェードさせるのにかかる時間.
			/// </summary>
			private float m_second;

			/// <summary>
			/// コンストラクタ.
			/// </summary>
			/// <param name="index">表示する画像のインデックス.</param>
			/// <param name="second">クロスフェードにかかる時間.</param>
			/// <param name="pos">表示する画像の位置.</param>
			public CrossFadeBack2D(int index, float second, Vector3 pos)
			{
				m_index = index;
				m_second = second;
				m_pos = pos;
			}

			/// <summary>
			/// コンストラクタ.
			/// </summary>
			/// <param name="param">コマンドのRootノードの属性値</param>
			public CrossFadeBack2D(string[] param) : this(
				Int32.Parse( param[0] ),
				Single.Parse( param[1] ),
				ParseVector3( param[2] ) )
			{ }

			/// <summary>
			/// 処理の本体.
			/// </summary>
			/// <param name="es">スケジューラ本体のインスタンス.</param>
			private void DoExecute(DyEventScheduler es, float second)
			{
				// Same index rule as FadeInBack2D: m_index must be valid for es.m_textureList at
				// execution time.
				var texture = es.m_textureList[m_index];

				DyScene.Instance.SchoolManager.CrossFadePicture(texture, m_pos, second);
			}

			/// <summary>
			/// Executeの実行処理.
			/// </summary>
			/// <param name="es">スケジューラ本体のインスタンス.</param>
			public override void Execute(DyEventScheduler es)
			{
				DoExecute(es, m_second);
			}

			/// <summary>
			/// Skipの実行処理.
			/// </summary>
			/// <param name="es">スケジューラ本体のインスタンス</param>
			public override void Skip(DyEventScheduler es)
			{
				DoExecute(es, 0.0f);
			}

			/// <summary>
			/// スキップ可能か.
			/// </summary>
			public override eType GetSkipType { get { return eType.Always; } }
		}


		/// <summary>
		/// ドラマ用背景のカメラを移動.
		/// </summary>
		public class MoveBack2D : SchedulerBase
		{
			/// <summary>
			/// 表示するテクスチャの位置.
			/// </summary>
			private Vector3 m_pos;

			/// <summary>
			/// 画像を移動させるのにかかる時間.
			/// </summary>
			private float m_second;

			/// <summary>
			/// コンストラクタ.
			/// </summary>
			/// <param name="pos">背景を移動させる画像の位置.</param>
			/// <param name="second">移動にかかる時間.</param>
			public MoveBack2D(Vector3 pos, float second)
			{
				m_pos = pos;
				m_second = second;
			}

			/// <summary>
			/// コンストラクタ.
			/// </summary>
			/// <param name="param">コマンドのRootノードの属性値</param>
			public MoveBack2D(string[] param) : this(
				ParseVector3( param[0] ),
				Single.Parse( param[1] ) )
			{ }

			/// <summary>
			/// 処理の本体.
			/// </summary>
			/// <param name="es">スケジューラ本体のインスタンス.</param>
			private void DoExecute(DyEventScheduler es, float second)
			{
				// Only the position and duration are passed. No texture index is involved in a
				// move.
				DyScene.Instance.SchoolManager.MovePicture(m_pos, second);
			}

			/// <summary>
			/// Executeの実行処理.
			/// </summary>
			/// <param name="es">スケジューラ本体のインスタンス.</param>
			public override void Execute(DyEventScheduler es)
			{
				DoExecute(es, m_second);
			}

			/// <summary>
			/// Skipの実行処理.
			/// </summary>
			/// <param name="es">スケジューラ本体のインスタンス</param>
			public override void Skip(DyEventScheduler es)
			{
				DoExecute(es, 0.0f);
			}

			/// <summary>
			/// スキップ可能か.
			/// </summary>
			public override eType GetSkipType { get { return eType.Always; } }
		}


		/// <summary>
		/// カメラフィルター.
		/// </summary>
		public class SetCameraFilter : SchedulerBase
		{
			/// <summary>
			/// カメラフィルター設定用の変数.
			/// </summary>
			private DyCameraFilter.Type m_type;

			/// <summary>
			/// コンストラクタ.
			/// </summary>
			/// <param name="type">パラメーター</param>
			public SetCameraFilter(int type)
			{
				// A C# enum cast accepts any int, so a number with no named Type member still gets
				// through here.
				m_type = (DyCameraFilter.Type)type;
			}

			/// <summary>
			/// コンストラクタ.
			/// </summary>
			/// <param name="param">コマンドのRootノードの属性値</param>
			public SetCameraFilter(string[] param) : this(
				int.Parse(param[0])
			)
			{ }

			/// <summary>
			/// Executeの実行処理.
			/// </summary>
			/// <param name="es">スケジューラ本体のインスタンス.</param>
			public override void Execute(DyEventScheduler es)
			{
				// The type is set before the filter is activated, so activation happens with the
				// new type already in place.
				DyScene.Instance.SchoolManager.CameraFilter.SetType(m_type);
				DyScene.Instance.SchoolManager.CameraFilter.SetActive(true);
			}

			/// <summary>
			/// スキップ可能か.
			/// </summary>
			public override eType GetSkipType { get { return eType.Always; } }
		}


		/// <summary>
		/// 指定コスチュームを適用する.
		/// </summary>
		public class SetCharacterCostume : SchedulerBase
		{
			/// <summary>
			/// キャラクターのインデックス.
			/// </summary>
			private Character.Enum m_chara;

			/// <summary>
			/// 設定するコスチュームID.
			/// </summary>
			private int m_id;

			/// <summary>
			/// 設定するコスチュームIDのLv合成値.
			/// </summary>
			private int m_lv;

			/// <summary>
			/// コンストラクタ.
			/// </summary>
			/// <param name="chara">指定キャラ</param>
			/// <param name="id">コスチュームID</param>
			/// <param name="lv">コスチュームIDのLv合成値</param>
			public SetCharacterCostume(Character.Enum chara, int id, int lv)
			{
				m_chara = chara;
				m_id = id;
				m_lv = lv;
			}

			/// <summary>
			/// コンストラクタ.
			/// </summary>
			/// <param name="param">コマンドのRootノードの属性値</param>
			public SetCharacterCostume(string[] param) : this(
				ParseCharacterList(param[0])[0],
				int.Parse(param[1]),
				int.Parse(param[2])
			)
			{ }

			/// <summary>
			/// 初期化処理.
			/// ドレス情報を仮登録する。
			/// </summary>
			/// <param name="es">スケジューラ本体のインスタンス.</param>
			public override bool Initialize(DyEventScheduler es)
			{
				// Only the first character from ParseCharacterList is used. Registration happens
				// during initialization, and this command has no Execute override.
				es.SetCharacterCostumeInfo((int)m_chara, m_id, m_lv);

				return false;
			}
		}


		/// <summary>
		/// Lowモデルの読み込み.
		/// </summary>
		public class LoadCharacterLow : SchedulerBaseWithPart
		{
			/// <summary>
			/// コンストラクタ.
			/// </summary>
			/// <param name="part">指定キャラの部</param>
			public LoadCharacterLow(int part) : base(part)
			{
			}

			/// <summary>
			/// コンストラクタ.
			/// </summary>
			/// <param name="param">コマンドのRootノードの属性値</param>
			public LoadCharacterLow(string[] param) : this(
				int.Parse(param[0])
			)
			{ }

			/// <summary>
			/// 初期化処理.
			/// モデルを取得する.
			/// </summary>
			/// <param name="es">スケジューラ本体のインスタンス.</param>
			public override bool Initialize(DyEventScheduler es)
			{
				// A part that fails IsValidPart is ignored silently: nothing is registered and no
				// error is raised.
				if( es.IsValidPart( m_part.Get() ) == true )
				{
					var chara = es.GetCharacterIndex(m_part.Get());
					es.SetCharacterHighLow(chara,false);
				}

				return false;
			}
		}


		/// <summary>
		/// 固定武器を登録.
		/// </summary>
		public class SetFixWeapon : SchedulerBaseWithPart
		{
			/// <summary>
			/// 固定武器ID.
			/// </summary>
			private int m_id;

			/// <summary>
			/// コンストラクタ.
			/// </summary>
			/// <param name="part">指定キャラの部</param>
			/// <param name="id">武器ID</param>
			public SetFixWeapon(int part, int id) : base(part)
			{
				m_id = id;
			}

			/// <summary>
			/// コンストラクタ.
			/// </summary>
			/// <param name="param">コマンドのRootノードの属性値</param>
			public SetFixWeapon(string[] param) : this(
				int.Parse(param[0]),
				int.Parse(param[1])
			)
			{ }

			/// <summary>
			/// 初期化処理.
			/// 固定武器を登録する.
			/// </summary>
			/// <param name="es">スケジューラ本体のインスタンス.</param>
			public override bool Initialize(DyEventScheduler es)
			{
				if (es.IsValidPart(m_part.Get()) == true)
				{
					var chara = es.GetCharacterIndex(m_part.Get());
					// Fixed weapons registered through a part always use array index 0.
					// SetFixWeaponPosition is the path that passes its own index.
					es.RegisterFixWeapon(chara, m_id, 0);
				}

				return false;
			}
		}


		/// <summary>
		/// 固定武器の位置を設定.
		/// </summary>
		public class SetFixWeaponPosition : SchedulerBase
		{
			/// <summary>
			/// 固定武器ID.
			/// </summary>
			private int m_id;

			/// <summary>
			/// 位置入れ替え先のポイントID.
			/// </summary>
			private int m_point;

			/// <summary>
			/// 配列上のインデックス(二刀流とかのため).
			/// </summary>
			private int m_index;

			/// <summary>
			/// コンストラクタ.
			/// </summary>
			/// <param name="id">対象の固定武器ID</param>
			/// <param name="point">対象の位置ポイント</param>
			/// <param name="index">配列上のインデックス(二刀流とかのため).</param>
			public SetFixWeaponPosition(int id, int point, int index)
			{
				m_id = id;
				m_point = point;
				m_index = index;
			}

			/// <summary>
			/// コンストラクタ.
			/// </summary>
			/// <param name="param">コマンドのRootノードの属性値</param>
			public SetFixWeaponPosition(string[] param) : this(
				int.Parse(param[0]),
				int.Parse(param[1]),
				int.Parse(param[2])
			)
			{ }

			/// <summary>
			/// 初期化処理.
			/// 固定武器を登録する.
			/// </summary>
			/// <param name="es">スケジューラ本体のインスタンス.</param>
			public override bool Initialize(DyEventScheduler es)
			{
				// This registers with -1 where the part-based commands pass a character index.
				// Execute later looks the weapon up by m_id and m_index only.
				es.RegisterFixWeapon(-1, m_id, m_index);
				return true;
			}

			public override void Execute(DyEventScheduler es)
			{
				// Only weaponList[0] of the entry is shown and placed. Position and rotation are
				// copied once from the point without parenting, so later movement of the point is
				// not followed.
				DyEventScheduler.FixWeapon LH = es.GetFixWeapon(m_id, m_index);
				Transform point = es.GetPoint(m_point);
				LH.weaponList[0].gameObject.SetActive(true);
				LH.weaponList[0].position = point.position;
				LH.weaponList[0].rotation = point.rotation;
			}

			/// <summary>
			/// スキップ可能か.
			/// </summary>
			public override eType GetSkipType { get { return eType.Always; } }
		}



		/// <summary>
		/// 固定武器の位置調整を解除.
		/// </summary>
		public class ClearFixWeaponPosition : SchedulerBase
		{
			/// <summary>
			/// 固定武器ID.
			/// </summary>
			private int m_id;

			/// <summary>
			/// 配列上のインデックス(二刀流とかのため).
			/// </summary>
			private int m_index;

			/// <summary>
			/// コンストラクタ.
			/// </summary>
			/// <param name="id">対象の固定武器ID</param>
			/// <param name="index">配列上のインデックス(二刀流とかのため).</param>
			public ClearFixWeaponPosition(int id, int index)
			{
				m_id = id;
				m_index = index;
			}

			/// <summary>
			/// コンストラクタ.
			/// </summary>
			/// <param name="param">コマンドのRootノードの属性値</param>
			public ClearFixWeaponPosition(string[] param) : this(
				int.Parse(param[0]),
				int.Parse(param[1])
			)
			{ }


			public override void Execute(DyEventScheduler es)
			{
				DyEventScheduler.FixWeapon LH = es.GetFixWeapon(m_id, m_index);
				if (LH != null)
				{
					// A missing entry is tolerated here. The weapon is only hidden; its position
					// and rotation are left where SetFixWeaponPosition put them.
					LH.weaponList[0].gameObject.SetActive(false);
				}
			}

			/// <summary>
			/// スキップ可能か.
			/// </summary>
			public override eType GetSkipType { get { return eType.Always; } }
		}


		/// <summary>
		/// 飛行ユニットを登録.
		/// </summary>
		public class SetFlyUnit : SchedulerBaseWithPart
		{
			/// <summary>
			/// 飛行ユニットID.
			/// </summary>
			private int m_id;

			/// <summary>
			/// コンストラクタ.
			/// </summary>
			/// <param name="part">指定キャラの部</param>
			/// <param name="id">飛行ユニットID</param>
			public SetFlyUnit(int part, int id) : base(part)
			{
				m_id = id;
			}

			/// <summary>
			/// コンストラクタ.
			/// </summary>
			/// <param name="param">コマンドのRootノードの属性値</param>
			public SetFlyUnit(string[] param) : this(
				int.Parse(param[0]),
				int.Parse(param[1])
			)
			{ }

			/// <summary>
			/// 初期化処理.
			/// 飛行ユニットを登録する.
			/// </summary>
			/// <param name="es">スケジューラ本体のインスタンス.</param>
			public override bool Initialize(DyEventScheduler es)
			{
				// Same rule as LoadCharacterLow: an invalid part registers nothing.
				if (es.IsValidPart(m_part.Get()) == true)
				{
					var chara = es.GetCharacterIndex(m_part.Get());
					es.RegisterFlyUnit(chara, m_id);
				}

				return false;
			}

			/// <summary>
			/// スキップ可能か.
			/// </summary>
			public override eType GetSkipType { get { return eType.Always; } }
		}


		/// <summary>
		/// キャラクターのパーツを有効・無効にする.
		/// </summary>
		public class EnableCharacterParts : SchedulerBaseWithPart
		{
			/// <summary>
			/// パーツを表示するか.
			/// </summary>
			private bool m_isEnable;

			/// <summary>
			/// コンストラクタ.
			/// </summary>
			/// <param name="part">指定キャラの部</param>
			/// <param name="enable">パーツを表示するか</param>
			public EnableCharacterParts(int part, bool enable) : base( part )
			{
				m_isEnable = enable;
			}

			/// <summary>
			/// コンストラクタ.
			/// </summary>
			/// <param name="param">コマンドのRootノードの属性値</param>
			public EnableCharacterParts(string[] param) : this(
				Int32.Parse( param[0] ), ParseBool( param[1] ) )
			{ }

			/// <summary>
			/// Executeの実行処理.
			/// </summary>
			/// <param name="es">スケジューラ本体のインスタンス.</param>
			public override void Execute(DyEventScheduler es)
			{
				var chara = es.GetCharacterScript( m_part.Get() );

				chara.Model.SetDisplayOnOffMesh( m_isEnable );
			}

			/// <summary>
			/// スキップ可能か.
			/// </summary>
			public override eType GetSkipType { get { return eType.Always; } }
		}


		/// <summary>
		/// キャラクターが所持する武器を有効・無効にする.
		/// </summary>
		public class EnableWeapon : SchedulerBaseWithPart
		{
			/// <summary>
			/// 武器を表示するか.
			/// </summary>
			private bool m_isEnable;

			/// <summary>
			/// コンストラクタ.
			/// </summary>
			/// <param name="part">指定キャラの部</param>
			/// <param name="enable">武器を表示するか</param>
			public EnableWeapon(int part, bool enable) : base( part )
			{
				m_isEnable = enable;
			}

			/// <summary>
			/// コンストラクタ.
			/// </summary>
			/// <param name="param">コマンドのRootノードの属性値</param>
			public EnableWeapon(string[] param) : this(
				Int32.Parse( param[0] ), ParseBool( param[1] ) )
			{ }

			/// <summary>
			/// Executeの実行処理.
			/// </summary>
			/// <param name="es">スケジューラ本体のインスタンス.</param>
			public override void Execute(DyEventScheduler es)
			{
				var chara = es.GetCharacterScript( m_part.Get() );

				es.SetDisplayWeapon( chara, m_isEnable );
			}

			/// <summary>
			/// スキップ可能か.
			/// </summary>
			public override eType GetSkipType { get { return eType.Always; } }
		}


		/// <summary>
		/// キャラクターのデフォルトボディサイズを設定する.
		/// </summary>
		public class SetCharaDefaultBodySize : SchedulerBase
		{
			/// <summary>
			/// キャラクターのボディサイズをデフォルトサイズに設定するか.
			/// </summary>
			private bool m_isDefault;

			/// <summary>
			/// コンストラクタ.
			/// </summary>
			/// <param name="isDefault">キャラクターのボディサイズをデフォルトサイズに設定するか</param>
			public SetCharaDefaultBodySize(bool isDefault)
			{
				m_isDefault = isDefault;
			}

			/// <summary>
			/// コンストラクタ.
			/// </summary>
			/// <param name="param">コマンドのRootノードの属性値</param>
			public SetCharaDefaultBodySize(string[] param) : this(
				ParseBool(param[0])
			)
			{ }

			/// <summary>
			/// Executeの実行処理.
			/// </summary>
			/// <param name="es">スケジューラ本体のインスタンス.</param>
			public override void Execute(DyEventScheduler es)
			{
				// デフォルトのボディサイズかどうか設定
				es.SetCharacterDefaultBodySize( m_isDefault );
			}

			/// <summary>
			/// スキップ可能か.
			/// </summary>
			public override eType GetSkipType { get { return eType.Always; } }
		}


		/// <summary>
		/// キャラクター全体の色を設定する.
		/// </summary>
		public class SetCharaColor : SchedulerBaseWithPart
		{
			/// <summary>
			/// 設定するキャラクター全体の色.
			/// </summary>
			private Color m_color;

			/// <summary>
			/// コンストラクタ.
			/// </summary>
			/// <param name="part">指定キャラの部</param>
			/// <param name="color">キャラクター全体の色</param>
			public SetCharaColor(int part, Color color) : base( part )
			{
				m_color = color;
			}

			/// <summary>
			/// コンストラクタ.
			/// </summary>
			/// <param name="param">コマンドのRootノードの属性値</param>
			public SetCharaColor(string[] param) : this(
				Int32.Parse(param[0]), ParseColor(param[1])
			)
			{ }

			/// <summary>
			/// Executeの実行処理.
			/// </summary>
			/// <param name="es">スケジューラ本体のインスタンス.</param>
			public override void Execute(DyEventScheduler es)
			{
				var chara = es.GetCharacterScript(m_part.Get());

				// キャラクター全体の色を設定する
				chara.Model.SetMainColor( m_color );
			}

			/// <summary>
			/// スキップ可能か.
			/// </summary>
			public override eType GetSkipType { get { return eType.Always; } }
		}


		/// <summary>
		/// キャラクターの影の表示有無.
		/// </summary>
		public class EnableCharacterShadow : SchedulerBaseWithPart
		{
			/// <summary>
			/// キャラクターの影の表示有無.
			/// </summary>
			private bool m_isEnable;

			/// <summary>
			/// コンストラクタ.
			/// </summary>
			/// <param name="part">指定キャラの部.</param>
			/// <param name="enable">影を表示するか.</param>
			public EnableCharacterShadow(int part, bool enable) : base(part)
			{
				m_isEnable = enable;
			}

			/// <summary>
			/// コンストラクタ.
			/// </summary>
			/// <param name="param">コマンドのRootノードの属性値</param>
			public EnableCharacterShadow(string[] param) : this(
				Int32.Parse(param[0]), ParseBool(param[1])
			)
			{ }

			/// <summary>
			/// Executeの実行処理.
			/// </summary>
			/// <param name="es">スケジューラ本体のインスタンス.</param>
			public override void Execute(DyEventScheduler es)
			{
				var chara = es.GetCharacterScript(m_part.Get());

				// キャラクターの影の表示有無
				chara.EnableShadow(m_isEnable);
			}

			/// <summary>
			/// スキップ可能か.
			/// </summary>
			public override eType GetSkipType { get { return eType.Always; } }
		}


		/// <summary>
		/// サブメッセージを設定する.
		/// </summary>
		public class SetSubTitleMessage : SchedulerBaseWithPart
		{
			/// <summary>
			/// メッセージのラベル.
			/// </summary>
			private string m_label;

			/// <summary>
			/// コンストラクタ.
			/// </summary>
			/// <param name="part">指定キャラの部</param>
			/// <param name="label">メッセージのラベル</param>
			public SetSubTitleMessage(int part, string label) : base( part )
			{
				m_label = label;
			}

			/// <summary>
			/// コンストラクタ.
			/// </summary>
			/// <param name="param">コマンドのRootノードの属性値</param>
			public SetSubTitleMessage(string[] param) : this(Int32.Parse(param[0]), param[1])
			{ }

			/// <summary>
			/// 初期化処理.
			/// サブタイトルを使用する。
			/// </summary>
			/// <param name="es">スケジューラ本体のインスタンス.</param>
			public override bool Initialize(DyEventScheduler es)
			{
				// The subtitle flag is set before delegating to the base Initialize, whose result
				// is returned unchanged.
				es.m_isUseSubTitle = true;
				return base.Initialize(es);
			}

			public override IEnumerator ExecuteCoroutine(DyEventScheduler es)
			{
				// サブテキスト表示.
				if( !es.m_subTextUI.IsOpen )
				{
					// The sub text window is entered only when it is not already open, and its
					// enter animation finishes before any text is set. Later messages on an open
					// window replace the text without that wait.
					es.m_subTextUI.Enter();
					while( es.m_subTextUI.IsPlaying )
					{
						yield return null;
					}
				}

				var chara = es.GetCharacterIndex(m_part.Get());
				// The message bank is chosen from the part's character, and m_label is looked up
				// in that bank.
				var message = LanbeTix.Singleton<MessageManager>.Instance.GetMessage(es.GetMessageBank(chara), m_label);
				es.m_subTextUI.SetText(message);
			}

			public override bool IsCoroutine { get { return true; } }

			/// <summary>
			/// スキップ可能か.
			/// </summary>
			public override eType GetSkipType { get { return eType.Message; } }
		}


		/// <summary>
		/// 名前登録が終わるまで待つ.
		/// </summary>
		public class WaitNameEntry : SchedulerBase
		{
			/// <summary>
			/// 拡張クラスごとに追加料ディション用.
			/// </summary>
			List<SchedulerBase> m_list;

			/// <summary>
			/// コンストラクタ.
			/// </summary>
			public WaitNameEntry()
			{
			}

			/// <summary>
			/// コンストラクタ.
			/// </summary>
			/// <param name="param">コマンドのRootノードの属性値</param>
			public WaitNameEntry(string[] param)
			{
			}

			/// <summary>
			/// Executeの実行条件を確認する.
			/// </summary>
			/// <param name="es">スケジューラ本体のインスタンス.</param>
			public override bool Initialize(DyEventScheduler es)
			{
				return AppStart.IsExecuting();
			}

			/// <summary>
			/// Skip stays blocked for the whole name entry phase. The flag is cleared only when the
			/// loop ends normally, so if this coroutine is stopped early, m_isSkipInvalid stays
			/// true.
			/// </summary>
			public override IEnumerator ExecuteCoroutine(DyEventScheduler es)
			{
				// スキップ不可にする.
				es.m_isSkipInvalid = true;

				// 登録画面へ遷移する
				AppStart.MoveNextPhase();

				// 登録中はドラマの制御を戻しておく
				while( AppStart.IsExecutingPhase() )
				{
					// The loop yields once per frame while AppStart.IsExecutingPhase() is true. If
					// it is already false after MoveNextPhase, the command ends without waiting a
					// frame.
					yield return null;
				}

				// スキップ可能にする.
				es.m_isSkipInvalid = false;
			}

			public override bool IsCoroutine { get { return true; } }

			/// <summary>
			/// Kill対象を登録する.
			/// </summary>
			public override List<SchedulerBase> GetSimpleActionList()
			{
				// A fresh list is built on every call: a new SkipEnd first, this command second.
				// m_list keeps only the most recently built one.
				m_list = new List<SchedulerBase>(2);
				m_list.Add(new DyEventScheduler.SkipEnd());
				m_list.Add(this);
				return m_list;
			}

			/// <summary>
			/// スキップ可能か.
			/// </summary>
			public override eType GetSkipType { get { return eType.Always; } }
		}


		/// <summary>
		/// 交流イベント結果画面が閉じるまで待つ.
		/// </summary>
		public class WaitFriendlyResult : SchedulerBase
		{
			/// <summary>
			/// 拡張クラスごとに追加料ディション用.
			/// </summary>
			List<SchedulerBase> m_list;

			/// <summary>
			/// コンストラクタ.
			/// </summary>
			public WaitFriendlyResult()
			{
			}

			/// <summary>
			/// コンストラクタ.
			/// </summary>
			/// <param name="param">コマンドのRootノードの属性値</param>
			public WaitFriendlyResult(string[] param)
			{
			}

			// 交流結果画面を表示する必要があるか.
			public override bool Initialize(DyEventScheduler es)
			{
				return es.IsCallNetResult;
			}

			public override IEnumerator ExecuteCoroutine(DyEventScheduler es)
			{
				// スキップ不可にする.
				es.m_isSkipInvalid = true;

				// 交流結果画面用のデータ取得
				Net.NetSchoolSetEventResult.EventType type = Net.NetSchoolSetEventResult.EventType.None;
				// These defaults stay in force if the callback never runs. EventType.None and
				// eFriendEventResultType.Normal then take the Normal branch, which plays the
				// default jingle and shows the album result with an empty item list.
				DyConst.eFriendEventResultType resType = DyConst.eFriendEventResultType.Normal;
				List<Net.NetSchoolSetEventResult.ItemData> itemList = new List<Net.NetSchoolSetEventResult.ItemData>();
				// The request's result is yielded. The values captured by the callback are read
				// only after that yield.
				yield return es.RequestEventResult(
					(Net.NetSchoolSetEventResult.EventType _t, DyConst.eFriendEventResultType _rt, List<Net.NetSchoolSetEventResult.ItemData> _ril) =>
					{
						type = _t;
						resType = _rt;
						if (_ril != null)
						{
							// A null item list from the request leaves itemList empty rather than
							// null. This same instance is the one later handed to both result
							// windows.
							itemList.AddRange(_ril);
						}
					}
				);
				// コモンウィンドウのユーザ情報の更新
				if (DyScene.Instance.CommonMenu != null)
				{
					// User info is refreshed after the request and before any result window opens.
					DyScene.Instance.CommonMenu.UpdateUserInfo();
				}

				// Only Normal and Ending open a window and wait for it to close. Opening, and any
				// result type with no case, goes straight on to re-enabling skip.
				switch (resType)
				{
					case DyConst.eFriendEventResultType.Normal:
						switch (type)
						{
							case Net.NetSchoolSetEventResult.EventType.Friendly:
								// JINGLE : 4つ葉表示
								GameSound.PlayJingle(1005);
								break;
							case Net.NetSchoolSetEventResult.EventType.Opposition:
								// JINGLE : アルバム表示
								GameSound.PlayJingle(3);
								break;
							default:
								// JINGLE : アルバム表示
								GameSound.PlayJingle(5);
								break;
						}

						// アルバム報酬
						bool isClose = false;
						System.Action callback = () => { isClose = true; };
						// The callback in the argument array is the only thing that ends the wait
						// below. If the album result window never invokes it, this command never
						// finishes.
						DyScene.Instance.ChildMenuOverTransition(Game.Common.UIAssetManager.Type.AlbumResult, new object[] { es.m_group.EventID, type, itemList, callback }, true);
						while (!isClose)
						{
							yield return null;
						}
						break;
					case DyConst.eFriendEventResultType.Opening:
						// フレンドリーオープニング報酬は表示なし
						break;
					case DyConst.eFriendEventResultType.Ending:
						// JINGLE : ED報酬
						GameSound.PlayJingle(1);

						// アルバムOPED報酬
						bool isClosed = false;
						// isClosed has a different name from isClose because all sections of a C#
						// switch share one declaration space. Declaring isClose again here would
						// not compile.
						LanbeTix.SingletonMonoBehaviour<WindowManager>.Instance.OpenOver(UIAssetManager.Type.AlbumOpEd, (Game.Common.WindowBase _window) =>
						{
							var ctrlWindow = _window as AlbumOpEd;
							ctrlWindow.SetGetItem(itemList);
							ctrlWindow.onClosed = () => {
								// The handler clears itself before setting the flag. A later close
								// of the same window therefore does not run it again.
								ctrlWindow.onClosed = null;
								isClosed = true;
							};
						});

						while (!isClosed)
						{
							yield return null;
						}
						break;
				}

				// スキップ可能にする.
				es.m_isSkipInvalid = false;
			}

			public override bool IsCoroutine { get { return true; } }

			/// <summary>
			/// Kill対象を登録する.
			/// </summary>
			public override List<SchedulerBase> GetSimpleActionList()
			{
				// Same construction as in WaitNameEntry: a new SkipEnd, then this command, rebuilt
				// on each call.
				m_list = new List<SchedulerBase>(2);
				m_list.Add(new DyEventScheduler.SkipEnd());
				m_list.Add(this);
				return m_list;
			}
		}


		/// <summary>
		/// ゲージ変化.
		/// </summary>
		public class MoveGauge : SchedulerBase
		{
			/// <summary>
			/// 増減量.
			/// </summary>
			private float m_move;

			/// <summary>
			/// コンストラクタ.
			/// </summary>
			/// <param name="move">増減量</param>
			public MoveGauge( float move )
			{
				m_move = move;
			}

			/// <summary>
			/// コンストラクタ.
			/// </summary>
			/// <param name="param">コマンドのRootノードの属性値</param>
			public MoveGauge(string[] param) : this(
				float.Parse(param[0])
			)
			{ }

			/// <summary>
			/// Executeの実行処理.
			/// </summary>
			/// <param name="es">スケジューラ本体のインスタンス.</param>
			public override void Execute(DyEventScheduler es)
			{
				es.UpdateGauge( m_move );
			}
		}


		/// <summary>
		/// 結果処理が終わるまで待つ.
		/// </summary>
		public class WaitResult : SchedulerBase
		{
			/// <summary>
			/// 拡張クラスごとに追加料ディション用.
			/// </summary>
			List<SchedulerBase> m_list;

			/// <summary>
			/// コンストラクタ.
			/// </summary>
			public WaitResult()
			{
			}

			/// <summary>
			/// コンストラクタ.
			/// </summary>
			/// <param name="param">コマンドのRootノードの属性値</param>
			public WaitResult(string[] param)
			{
			}

			/// <summary>
			/// 主たる実行処理.
			/// </summary>
			/// <param name="es">スケジューラ本体のインスタンス.</param>
			public override IEnumerator ExecuteCoroutine(DyEventScheduler es)
			{
				es.m_isSkipInvalid = true;
				// The skip flag covers the whole ExecuteResult wait and is cleared only if the
				// coroutine runs to its end.
				yield return es.ExecuteResult();
				// スキップ可能にする.
				es.m_isSkipInvalid = false;
			}

			/// <summary>
			/// コルーチン処理有無.
			/// </summary>
			public override bool IsCoroutine { get { return true; } }

			/// <summary>
			/// Kill対象を登録する.
			/// </summary>
			public override List<SchedulerBase> GetSimpleActionList()
			{
				// Same construction as in WaitNameEntry: a new SkipEnd, then this command, rebuilt
				// on each call.
				m_list = new List<SchedulerBase>(2);
				m_list.Add(new DyEventScheduler.SkipEnd());
				m_list.Add(this);
				return m_list;
			}
		}


		/// <summary>
		/// 条件発生してまで待機.
		/// </summary>
		public class WaitCustom : SchedulerBase
		{
			/// <summary>
			/// 条件に使うパラメータ.
			/// </summary>
			private string[] m_param = new string[3];

			/// <summary>
			/// コンストラクタ.
			/// </summary>
			public WaitCustom(string param0, string param1, string param2)
			{
				// m_param always has exactly three slots. A parsed command with fewer than three
				// attributes fails in the string[] constructor with an index error.
				m_param[0] = param0;
				m_param[1] = param1;
				m_param[2] = param2;
			}

			/// <summary>
			/// コンストラクタ.
			/// </summary>
			/// <param name="param">コマンドのRootノードの属性値</param>
			public WaitCustom(string[] param) : this(param[0], param[1], param[2])
			{
			}

			/// <summary>
			/// 主たる実行処理.
			/// </summary>
			/// <param name="es">スケジューラ本体のインスタンス.</param>
			public override IEnumerator ExecuteCoroutine(DyEventScheduler es)
			{
				es.m_isSkipInvalid = true;
				// The same m_param array instance is passed on every run. Whatever
				// ExecuteWaitCustom does to its contents persists on this command.
				yield return es.ExecuteWaitCustom(m_param);
				es.m_isSkipInvalid = false;
			}

			/// <summary>
			/// コルーチン処理有無.
			/// </summary>
			public override bool IsCoroutine { get { return true; } }
		}


		/// <summary>
		/// 条件分岐開始.
		/// </summary>
		public class CustomIf : SchedulerBase
		{
			/// <summary>
			/// 条件に使うパラメータ.
			/// </summary>
			private string[] m_param = new string[3];

			/// <summary>
			/// コンストラクタ.
			/// </summary>
			public CustomIf(string param0, string param1, string param2)
			{
				m_param[0] = param0;
				m_param[1] = param1;
				m_param[2] = param2;
			}

			/// <summary>
			/// コンストラクタ.
			/// </summary>
			/// <param name="param">コマンドのRootノードの属性値</param>
			public CustomIf(string[] param) : this(param[0], param[1], param[2])
			{
			}

			/// <summary>
			/// Initializeの実行条件を確認する処理.
			/// </summary>
			/// <param name="es">スケジューラ本体のインスタンス.</param>
			public override bool IsAction(DyEventScheduler es)
			{
				// The evaluated result is stored under IfTerms.Custom. IsAction always returns
				// false, so that stored result is the command's only effect.
				bool isAct = es.ExecuteCustomIf(m_param);
				es.SetAction(DyEventScheduler.IfTerms.Custom, isAct);
				return false;
			}

			/// <summary>
			/// スキップ可能か.
			/// </summary>
			public override eType GetSkipType { get { return eType.Always; } }
		}


		/// <summary>
		/// 条件分岐終了.
		/// </summary>
		public class CustomEndIf : SchedulerBase
		{
			/// <summary>
			/// コンストラクタ.
			/// </summary>
			public CustomEndIf()
			{
			}

			/// <summary>
			/// コンストラクタ.
			/// </summary>
			/// <param name="param">コマンドのRootノードの属性値</param>
			public CustomEndIf(string[] param)
			{
			}

			/// <summary>
			/// Initializeの実行条件を確認する処理.
			/// </summary>
			/// <param name="es">スケジューラ本体のインスタンス.</param>
			public override bool IsAction(DyEventScheduler es)
			{
				// Closing a block always stores true under Custom, whatever the preceding CustomIf
				// computed.
				es.SetAction(DyEventScheduler.IfTerms.Custom, true);
				return false;
			}

			/// <summary>
			/// スキップ可能か.
			/// </summary>
			public override eType GetSkipType { get { return eType.Always; } }
		}


		/// <summary>
		/// 条件分岐の種類.
		/// </summary>
		private enum IfTerms
		{
			/// <summary>
			/// Each value is spelled out, so adding a member will not shift the existing ones.
			/// </summary>
			Character = 0,
			CharacterRelation = 1,
			ExistCast = 2,
			LunchType = 3,
			Custom = 4,
		}
	}
}
