/*
 * Defines the script commands that the event scheduler builds from parsed parameters and runs
 * against its own state. Each command has a typed constructor and a string[] constructor that
 * parses the same values in order; Initialize decides up front whether the command takes part,
 * Execute or ExecuteCoroutine does the work, and Skip or the isSkip flag gives the fast-forward
 * result. Item commands find their target through ControlItem's type/part/index lookup, and
 * condition commands publish their result only through es.SetAction flags, paired If/EndIf.
 * Section, selection and sound commands share scheduler fields such as m_nextSection,
 * m_isInSelection, m_isInRapidSkip, m_group.pickupCount and m_useBankList.
 */
using LunchSetting = LandeLor.Game.Common.SchoolDatabase.LunchSetting;
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
    public partial class DyEventScheduler : MonoBehaviour
    {
        #region スケジュールスクリプトアイテム

        //---------------------------------------------------------------------
        // アイテム移動
        //---------------------------------------------------------------------
        public partial class MoveItem : SetItemBase
        {
            /// <summary>
            /// Shows the item and then either moves it along the point list (normal run) or snaps
            /// it to the last point (skip), so both paths end with the item at the same final
            /// point. m_pointList must hold at least one entry; the result of base.DoExecute is
            /// passed through unchanged.
            /// </summary>
            protected override int DoExecute(DyEventScheduler es, bool isSkip)
            {
                // 表示
                m_item.gameObject.SetActive(true);

                if (isSkip == false)
                {
                    //消去以外は新規追加かどうかで開始位置が変わる
                    int start;
                    int num;
                    // A new item is placed on the first point and that point is dropped from the
                    // path. Example: points {3,5,8} with m_isNew gives a spawn at point 3 and
                    // targets {5,8}; without m_isNew the targets are {3,5,8}. With m_isNew and a
                    // single point, num is 0 and Move gets an empty array.
                    if (m_isNew)
                    {
                        //最初の位置にアイテム出現
                        Transform pos = es.GetPoint(m_pointList[0]);
                        m_item.Locate(pos);

                        start = 1;
                        num = m_pointList.Length - 1;
                    }
                    else
                    {
                        start = 0;
                        num = m_pointList.Length;
                    }

                    //アイテム移動開始
                    Transform[] targetList = new Transform[num];
                    // cnt indexes targetList separately because i starts at start, which is 1 for
                    // a new item, while the array is filled from 0.
                    int cnt = 0;
                    for (int i = start; i < m_pointList.Length; ++i)
                    {
                        Transform pos = es.GetPoint(m_pointList[i]);
                        targetList[cnt++] = pos;
                    }

                    // Move is virtual, so subclasses such as SimpleMoveItem decide how the path is
                    // animated; this method only builds the Transform list.
                    Move(m_item, targetList, m_moveSpeed, m_rollSpeed);
                }
                else
                {
                    //最後の位置にアイテム移動
                    Transform pos = es.GetPoint(m_pointList[m_pointList.Length - 1]);
                    m_item.Locate(pos);
                }

                return base.DoExecute(es, isSkip);
            }
        }
        //---------------------------------------------------------------------
        // シンプルな移動
        //---------------------------------------------------------------------
        public class SimpleMoveItem : MoveItem
        {
            /// <summary>
            /// Fixes the roll speed at 1.0f; note the base constructor takes index last, after the
            /// roll speed.
            /// </summary>
            public SimpleMoveItem(int type, int[] pointList, float speed, int index)
                : base(type, pointList, speed, 1.0f, index)
            {
            }
            /// <summary>
            /// Parameter layout: [0] type, [1] point list text read by ParseIntList, [2] move
            /// speed, [3] index.
            /// </summary>
            public SimpleMoveItem(string[] param)
                : this(int.Parse(param[0]), ParseIntList(param[1]), float.Parse(param[2]), int.Parse(param[3]))
            {
            }

            /// <summary>
            /// Uses only the targets and move speed; the rollSpeed argument is ignored by this
            /// override.
            /// </summary>
            protected override void Move(DyEventItem item, Transform[] targetList, float moveSpeed, float rollSpeed)
            {
                //移動セット
                item.SetSimpleMove(targetList, moveSpeed);
            }
        }
        //---------------------------------------------------------------------
        // 移動終了待ち
        //---------------------------------------------------------------------
        public class WaitMoveItem : ControlItem
        {
            /// <summary>
            /// Set by DoExecute when Execute resolves a target, and polled by the coroutine until
            /// the item stops moving.
            /// </summary>
            private DyEventItem m_item;

            /// <summary>
            /// Passes part -1, so ControlItem.Initialize takes the branch that does not depend on a
            /// part and always returns true.
            /// </summary>
            public WaitMoveItem(int type, int index)
                : base(type, -1, index)
            {
            }
            public WaitMoveItem(string[] param)
                : this(int.Parse(param[0]), int.Parse(param[1]))
            {
            }


            public override bool IsCoroutine { get { return true; } }

            /// <summary>
            /// Execute resolves the item and, if one exists, DoExecute stores it in m_item. The
            /// loop then yields each frame while that item reports IsMove. If Execute finds no
            /// item, DoExecute is not called and m_item is not assigned by this run.
            /// </summary>
            public override System.Collections.IEnumerator ExecuteCoroutine(DyEventScheduler es)
            {
                Execute(es);

                // A do-while is used, so the wait always spans at least one frame even if the item
                // is already still.
                do
                {
                    yield return null;
                } while (m_item != null && m_item.IsMove);
            }

            protected override void DoExecute(DyEventScheduler es, DyEventItem item, bool isSkip)
            {
                m_item = item;
            }
        }

        //---------------------------------------------------------------------
        // 特定のアイテムを扱う項目の基本クラス
        //---------------------------------------------------------------------
        public class ControlItem : SchedulerBaseWithPart
        {
            /// <summary>
            /// Starts as the script's value and is replaced in Initialize by es.GetItemType, so
            /// Execute and Skip use the resolved type.
            /// </summary>
            protected int m_type;
            /// <summary>
            /// Selects which item of the resolved type and part is targeted in GetItemInExecute.
            /// </summary>
            protected int m_index;

            /// <summary>
            /// Base for commands that act on one item chosen by type, part and index. Subclasses
            /// override only DoExecute; Execute and Skip do the lookup and pass the skip flag.
            /// </summary>
            public ControlItem(int type, int part, int index)
                : base(part)
            {
                m_type = type;
                m_index = index;
            }
            /// <summary>
            /// Parameter layout: [0] type, [1] part, [2] index.
            /// </summary>
            public ControlItem(string[] param)
                : this(int.Parse(param[0]), int.Parse(param[1]), int.Parse(param[2]))
            {
            }


            // 処理初期化
            public override bool Initialize(DyEventScheduler es)
            {
                // A part of zero or more makes the target depend on a character slot; a negative
                // part means the target is chosen without a part.
                if (m_part.Get() >= 0)
                {
                    // 対象のパートが居なければスキップ扱いになる
                    if (es.IsValidPart(m_part.Get()) == false)
                    {
                        // Returning false here means the command is treated as skipped, as the
                        // comment above states.
                        return false;
                    }

                    // このパートの実態ではないならば空要素を参照
                    m_type = es.GetItemType(m_type, m_part.Get());
                    // GetItemType returns -1 when there is no matching item for this part, which
                    // also turns the command into a skip.
                    if (m_type == -1)
                    {
                        return false;        // 対象のアイテムが居なければスキップ扱い
                    }
                }
                else
                {
                    // パートによらない対象指定の場合はそのまま
                    m_type = es.GetItemType(m_type, m_part.Get());
                }
                return true;
            }

            // 処理実行
            public override void Execute(DyEventScheduler es)
            {
                // The lookup is repeated at run time; a null result silently does nothing, so a
                // removed item does not raise an error.
                DyEventItem item = es.GetItemInExecute(m_type, m_part.Get(), m_index);
                if (item != null)
                {
                    DoExecute(es, item, false);
                }
            }

            // スキップ実行
            public override void Skip(DyEventScheduler es)
            {
                // Same lookup as Execute, but DoExecute receives isSkip true so subclasses can
                // choose an end state instead of an animation.
                DyEventItem item = es.GetItemInExecute(m_type, m_part.Get(), m_index);
                if (item != null)
                {
                    DoExecute(es, item, true);
                }
            }

            /// <summary>
            /// Default does nothing; subclasses that ignore isSkip apply the same change whether
            /// run or skipped.
            /// </summary>
            protected virtual void DoExecute(DyEventScheduler es, DyEventItem item, bool isSkip)
            {
            }

            /// <summary>
            /// eType.Always is the default skip classification for item commands; SetItemMotion
            /// overrides it.
            /// </summary>
            public override eType GetSkipType { get { return eType.Always; } }
        }
        //---------------------------------------------------------------------
        // モーションセット
        //---------------------------------------------------------------------
        public class SetItemMotion : ControlItem
        {
            /// <summary>
            /// Motion name handed to item.SetMotion unchanged.
            /// </summary>
            private readonly string m_motionName;
            private readonly float m_mixTime;
            private readonly bool m_isLoopRandom;

            /// <summary>
            /// Stores the motion settings used by both run and skip; only the final SetMotion
            /// argument differs between the two.
            /// </summary>
            public SetItemMotion(int type, int part, int index, string motionName, float mixTime, bool isLoopRandom)
                : base(type, part, index)
            {
                m_motionName = motionName;
                m_mixTime = mixTime;
                m_isLoopRandom = isLoopRandom;
            }
            /// <summary>
            /// Parameter layout: [0] type, [1] part, [2] index, [3] motion name, [4] mix time, [5]
            /// loop-random flag read by ParseBool.
            /// </summary>
            public SetItemMotion(string[] param)
                : this(int.Parse(param[0]),
                int.Parse(param[1]),
                int.Parse(param[2]),
                param[3],
                float.Parse(param[4]),
                ParseBool(param[5]))
            {
            }

            /// <summary>
            /// A normal run passes 0.0f as SetMotion's fourth argument and a skip passes 1.0f; the
            /// other three arguments are the same.
            /// </summary>
            protected override void DoExecute(DyEventScheduler es, DyEventItem item, bool isSkip)
            {
                if (!isSkip)
                {
                    item.SetMotion(m_motionName, m_mixTime, m_isLoopRandom, 0.0f);
                }
                else
                {
                    item.SetMotion(m_motionName, m_mixTime, m_isLoopRandom, 1.0f);
                }
            }

            public override eType GetSkipType { get { return eType.ItemMotion; } }
            /// <summary>
            /// Packs type, part and index into one key so each item, part and index combination
            /// keeps its own motion state. Example: type 21, part 2, index 0 gives 21*10000 + 2*100
            /// + 0 = 210200. A negative part is stored as 99, so type 21, part -1, index 0 gives
            /// 219900. Keys stay distinct only while index and part are each below 100.
            /// </summary>
            public override int GetTypeIndex
            {
                get
                {
                    //複数名に対するそれぞれのモーション状態の管理が必要なため
                    int part = m_part.Get();
                    if (part < 0)
                    {
                        part = 99;
                    }
                    return m_type * 10000 + part * 100 + m_index;
                }
            }
        }
        //---------------------------------------------------------------------
        // クリア
        //---------------------------------------------------------------------
        public class ClearItem : ControlItem
        {
            /// <summary>
            /// Parameter layout for the string form: [0] type, [1] part, [2] index.
            /// </summary>
            public ClearItem(int type, int part, int index)
                : base(type, part, index)
            {
            }
            public ClearItem(string[] param)
                : this(int.Parse(param[0]), int.Parse(param[1]), int.Parse(param[2]))
            {
            }
            /// <summary>
            /// Ignores isSkip, so the resolved item is removed the same way whether the command
            /// runs or is skipped.
            /// </summary>
            protected override void DoExecute(DyEventScheduler es, DyEventItem item, bool isSkip)
            {
                es.RemoveItem(item);
            }
        }
        //---------------------------------------------------------------------
        // 全クリア
        //---------------------------------------------------------------------
        public class ClearAllItem : SchedulerBase
        {
            public ClearAllItem()
            {
            }
            public ClearAllItem(string[] param)
            {
            }
            public override void Execute(DyEventScheduler es)
            {
                // Acts only in Execute; this class has no Skip override of its own.
                es.ClearUseItem();
            }
            public override eType GetSkipType { get { return eType.Always; } }
        }
        //---------------------------------------------------------------------
        // スケールセット
        //---------------------------------------------------------------------
        public class SetItemScale : ControlItem
        {
            /// <summary>
            /// Local scale applied as is; it replaces the current scale rather than multiplying it.
            /// </summary>
            private readonly Vector3 m_scale;

            public SetItemScale(int type, int part, int index, Vector3 scale)
                : base(type, part, index)
            {
                m_scale = scale;
            }
            public SetItemScale(string[] param)
                : this(int.Parse(param[0]), int.Parse(param[1]), int.Parse(param[2]), ParseVector3(param[3]))
            {
            }

            /// <summary>
            /// Ignores isSkip, so skipping leaves the same scale as a normal run.
            /// </summary>
            protected override void DoExecute(DyEventScheduler es, DyEventItem item, bool isSkip)
            {
                item.transform.localScale = m_scale;
            }
        }
        //---------------------------------------------------------------------
        // 当たり判定切り替え
        //---------------------------------------------------------------------
        public class SetItemHit : ControlItem
        {
            /// <summary>
            /// Target state for the item's hit detection; true enables it and false disables it.
            /// </summary>
            private readonly bool m_enable;

            public SetItemHit(int type, int part, int index, bool enable)
                : base(type, part, index)
            {
                m_enable = enable;
            }
            public SetItemHit(string[] param)
                : this(int.Parse(param[0]), int.Parse(param[1]), int.Parse(param[2]), ParseBool(param[3]))
            {
            }

            /// <summary>
            /// Same on run and skip, so the hit state after a skip matches a normal run.
            /// </summary>
            protected override void DoExecute(DyEventScheduler es, DyEventItem item, bool isSkip)
            {
                item.SetEnableHit(m_enable);
            }
        }
        //---------------------------------------------------------------------
        // 物理
        //---------------------------------------------------------------------
        public class SetItemRigidbody : ControlItem
        {
            /// <summary>
            /// Mass, drag, angular drag and gravity flag are copied onto the item's Rigidbody in
            /// DoExecute.
            /// </summary>
            private readonly float m_mass;
            private readonly float m_drag;
            private readonly float m_angularDrag;
            private readonly bool m_isUseGravity;

            /// <summary>
            /// The part is fixed at -1, so the target is found without a character slot; the script
            /// gives only type and index.
            /// </summary>
            public SetItemRigidbody(int type, int index
                , float mass, float drag, float angularDrag, bool isUseGravity)
                : base(type, -1, index)
            {
                m_mass = mass;
                m_drag = drag;
                m_angularDrag = angularDrag;
                m_isUseGravity = isUseGravity;
            }
            /// <summary>
            /// Parameter layout: [0] type, [1] index, [2] mass, [3] drag, [4] angular drag, [5]
            /// use-gravity flag.
            /// </summary>
            public SetItemRigidbody(string[] param)
                : this(
                int.Parse(param[0]),
                int.Parse(param[1]),
                float.Parse(param[2]),
                float.Parse(param[3]),
                float.Parse(param[4]),
                ParseBool(param[5]))
            {
            }
            /// <summary>
            /// Expects item.GetRigidBody to return a Rigidbody; the result is used without a null
            /// check.
            /// </summary>
            protected override void DoExecute(DyEventScheduler es, DyEventItem item, bool isSkip)
            {
                Rigidbody rigidBody = item.GetRigidBody();

                rigidBody.mass = m_mass;
                rigidBody.drag = m_drag;
                rigidBody.angularDrag = m_angularDrag;
                // Hit detection is switched on as part of this command, so a script that wants it
                // off afterwards has to add a SetItemHit with false.
                rigidBody.useGravity = m_isUseGravity;

                //当たり判定を有効にする
                item.SetEnableHit(true);
            }
        }
        //---------------------------------------------------------------------
        // 力
        //---------------------------------------------------------------------
        public class SetItemAddForce : ControlItem
        {
            /// <summary>
            /// Force vector passed to Rigidbody.AddForce.
            /// </summary>
            private readonly Vector3 m_force;

            /// <summary>
            /// Part is fixed at -1 like SetItemRigidbody; parameter layout [0] type, [1] index, [2]
            /// force vector read by ParseVector3.
            /// </summary>
            public SetItemAddForce(int type, int index, Vector3 force)
                : base(type, -1, index)
            {
                m_force = force;
            }
            public SetItemAddForce(string[] param)
                : this(int.Parse(param[0]), int.Parse(param[1]), ParseVector3(param[2]))
            {
            }


            /// <summary>
            /// Uses the one-argument AddForce overload, which applies ForceMode.Force. It runs on
            /// skip too, so skipping still pushes the item.
            /// </summary>
            protected override void DoExecute(DyEventScheduler es, DyEventItem item, bool isSkip)
            {
                Rigidbody rigidBody = item.GetRigidBody();

                rigidBody.AddForce(m_force);
            }
        }
        //---------------------------------------------------------------------
        // お弁当アイテムセット（SetItemPositionを拡張）
        //---------------------------------------------------------------------
        public class SetLunchItem : SetItemPosition
        {
            /// <summary>
            /// This class keeps its own part checker, built from the same part value given to the
            /// base constructor.
            /// </summary>
            private readonly PartChecker m_part;

            /// <summary>
            /// The base constructor is called as (type, point, part), a different argument order
            /// from this constructor's (type, part, point).
            /// </summary>
            public SetLunchItem(int type, int part, int point)
                : base(type, point, part)
            {
                m_part = new PartChecker(part);
            }
            /// <summary>
            /// Parameter layout: [0] type, [1] part, [2] point.
            /// </summary>
            public SetLunchItem(string[] param)
                : this(int.Parse(param[0]), int.Parse(param[1]), int.Parse(param[2]))
            {
            }

            /// <summary>
            /// Replaces the inherited initialization: base.Initialize is not called. The command
            /// takes part only if the part is valid and es.AddItemCount returns a type other than
            /// -1.
            /// </summary>
            public override bool Initialize(DyEventScheduler es)
            {
                //対象のパートが存在している状態で、1つ作れない場合はスキップ扱いすることで
                //下位アイテム用のポイントが重ならないように対処
                if (es.IsValidPart(m_part.Get()))
                {
                    // m_type is overwritten with the value from AddItemCount, so later execution
                    // works with that returned type instead of the script's value.
                    m_type = es.AddItemCount(m_type, 1, m_part.Get());
                    if (m_type != -1)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
        #endregion

        #region 条件分岐事項
        //---------------------------------------------------------------------
        // お弁当を条件で分岐
        // [引数1]お弁当を持つキャラ
        //---------------------------------------------------------------------
        public class LunchTypeIf : SchedulerBase
        {
            /// <summary>
            /// Lunch motion type that the part's current lunch setting must match.
            /// </summary>
            private readonly LunchSetting.MotionType m_type;
            private readonly int m_part;

            /// <summary>
            /// The string form reads [0] part and [1] an integer cast straight to
            /// LunchSetting.MotionType.
            /// </summary>
            public LunchTypeIf(int part, LunchSetting.MotionType type)
            {
                m_part = part;
                m_type = type;
            }
            public LunchTypeIf(string[] param)
                : this(int.Parse(param[0]), (LunchSetting.MotionType)(int.Parse(param[1])))
            {
            }

            /// <summary>
            /// Writes its result only through es.SetAction(IfTerms.LunchType, ...) and always
            /// returns false. An invalid part leaves the flag false, so the commands that follow
            /// are gated the same way as on a mismatch.
            /// </summary>
            public override bool IsAction(DyEventScheduler es)
            {
                bool flag = false;
                if (es.IsValidPart(m_part))
                {
                    LunchSetting old = es.GetLunchSetting(m_part);
                    // The setting from GetLunchSetting is used without a null check.
                    flag = old.GetMotionType() == m_type;
                }
                es.SetAction(IfTerms.LunchType, flag);

                return false;
            }
            public override eType GetSkipType { get { return eType.Always; } }
        }
        //---------------------------------------------------------------------
        // お弁当の終了分岐
        //---------------------------------------------------------------------
        public class LunchTypeEndIf : SchedulerBase
        {
            public LunchTypeEndIf()
            {
            }
            public LunchTypeEndIf(string[] param)
            {
            }

            /// <summary>
            /// Sets the LunchType flag back to true, ending the branch opened by LunchTypeIf; it
            /// also always returns false.
            /// </summary>
            public override bool IsAction(DyEventScheduler es)
            {
                es.SetAction(IfTerms.LunchType, true);
                return false;
            }
            public override eType GetSkipType { get { return eType.Always; } }
        }
        //---------------------------------------------------------------------
        // お弁当のデフォルトセット
        // [引数1]お弁当を持っているパート
        // [引数2]位置番号
        // [引数3]優先出現アイテム配置位置
        // [引数4]通常出現アイテム配置位置
        //---------------------------------------------------------------------
        public class DefaultLunchSetting : SchedulerBase
        {
            /// <summary>
            /// Holds the commands built once in the constructor; with either choice for point0 it
            /// receives exactly 15 entries, which matches the initial capacity.
            /// </summary>
            private List<SchedulerBase> m_list = new List<SchedulerBase>(15);
            /// <summary>
            /// Builds a chain of four LunchTypeIf branches (Bread, Box, Banana, Candy). Each one
            /// sets the position motion for its type and attaches type 21 items. There is no EndIf
            /// between the branches, because each LunchTypeIf overwrites the same LunchType flag
            /// and so opens the next branch. One LunchTypeEndIf closes the chain, so the final
            /// SetLunchItem for type 22 at point1 runs whatever the lunch type is.
            /// </summary>
            public DefaultLunchSetting(int part, int pointSelf, int point0, int point1)
            {
                m_list.Add(new LunchTypeIf(part, LunchSetting.MotionType.Bread));
                m_list.Add(new SetPosition(part, pointSelf, "eat_bread"));
                m_list.Add(new SetItemCharacter(21, part, "JNT_weapon_R", 0, Vector3.zero));
                m_list.Add(new LunchTypeIf(part, LunchSetting.MotionType.Box));
                m_list.Add(new SetPosition(part, pointSelf, "eat_lunch_box"));
                //弁当と飲み物のセットアイテムは他キャラクターも持っている可能性があるため手のジョイントに表示ではなく
                //セット場所を準備しておいて手を追従させる
                if(point0>=0)
                {
                    m_list.Add(new SetLunchItem(21, part, point0));
                }
                else
                {
                    m_list.Add(new SetItemCharacter(21, part, "JNT_weapon_L", 0, Vector3.zero));
                }
                // In the Box branch a type 27 item also goes on the right-hand joint, so both
                // hands hold something in that case.
                m_list.Add(new SetItemCharacter(27, part, "JNT_weapon_R", 0, Vector3.zero));
                m_list.Add(new LunchTypeIf(part, LunchSetting.MotionType.Banana));
                m_list.Add(new SetPosition(part, pointSelf, "eat_banana"));
                m_list.Add(new SetItemCharacter(21, part, "JNT_weapon_R", 0, Vector3.zero));
                m_list.Add(new LunchTypeIf(part, LunchSetting.MotionType.Candy));
                m_list.Add(new SetPosition(part, pointSelf, "eat_candy"));
                m_list.Add(new SetItemCharacter(21, part, "JNT_weapon_R", 0, Vector3.zero));
                m_list.Add(new LunchTypeEndIf());
                m_list.Add(new SetLunchItem(22, part, point1));
            }
            /// <summary>
            /// Parameter layout: [0] part, [1] self position, [2] priority item point, [3] normal
            /// item point.
            /// </summary>
            public DefaultLunchSetting(string[] param)
                : this(int.Parse(param[0]), int.Parse(param[1]), int.Parse(param[2]), int.Parse(param[3]))
            {
            }
            /// <summary>
            /// Returns the same list instance each time, so the scheduler runs these 15 commands in
            /// place of this one.
            /// </summary>
            public override List<SchedulerBase> GetSimpleActionList()
            {
                return m_list;
            }
        }

        //---------------------------------------------------------------------
        // お弁当取り出しアイテムセット
        //---------------------------------------------------------------------
        public class SetPickupItem : SetItemPosition
        {
            /// <summary>
            /// Passes 0 as the base constructor's third argument.
            /// </summary>
            public SetPickupItem(int type, int point)
                : base(type, point, 0)
            {
            }
            public SetPickupItem(string[] param)
                : this(int.Parse(param[0]), int.Parse(param[1]))
            {
            }

            /// <summary>
            /// Uses es.m_group.pickupCount, which is shared across commands, as a lazy cache.
            /// Negative means not yet loaded, zero means nothing to pick up. Example: -1 triggers a
            /// database read; a result of 3 is stored and base.Initialize runs; a result of 0 is
            /// stored too, so later SetPickupItem commands skip without reading again.
            /// </summary>
            public override bool Initialize(DyEventScheduler es)
            {
                //取り出し数が0の場合はスキップ状態にすることで下位優先度の処理を残す
                if (es.m_group.pickupCount == 0)
                {
                    return false;
                }
                if (es.m_group.pickupCount < 0)
                {
                    //まだ取り出し数が未初期化状況ならここで行う
                    SchoolDatabase school = LanbeTix.SingletonBehaviour<Database>.Instance.school;
                    es.m_group.pickupCount = school.GetCurrentBigEventPickupItemCount();
                    if (es.m_group.pickupCount <= 0)
                    {
                        //取り出し可能アイテムがない
                        return false;
                    }
                }
                return base.Initialize(es);
            }

            /// <summary>
            /// Enables hit detection before the base placement, on both run and skip, so the item
            /// can be tapped either way.
            /// </summary>
            protected override int DoExecute(DyEventScheduler es, bool isSkip)
            {
                //プレイヤータップ可能に
                m_item.SetEnableHit(true);
                return base.DoExecute(es, isSkip);
            }
        }
        #endregion

        #region セクションジャンプ命令
        //---------------------------------------------------------------------
        // セクション選択
        //---------------------------------------------------------------------
        public class GotoSection : SchedulerBase
        {
            /// <summary>
            /// Section name written to es.m_nextSection, which WaitSelection polls.
            /// </summary>
            private readonly string m_section;

            public GotoSection(string section)
            {
                m_section = section;
            }
            public GotoSection(string[] param)
                : this(param[0])
            {
            }
            /// <summary>
            /// Only sets the next section; the scheduler decides when the jump happens.
            /// </summary>
            public override void Execute(DyEventScheduler es)
            {
                es.m_nextSection = m_section;
            }
            public override eType GetSkipType { get { return eType.Always; } }
        }
        //---------------------------------------------------------------------
        // セクション選択
        //---------------------------------------------------------------------
        public class SetSelection : SchedulerBaseWithPart
        {
            /// <summary>
            /// Section to record for the character in the given part.
            /// </summary>
            private readonly string m_section;

            public SetSelection(string section, int part)
                : base(part)
            {
                m_section = section;
            }
            public SetSelection(string[] param)
                : this(param[0], int.Parse(param[1]))
            {
            }

            /// <summary>
            /// The part is turned into a character index, and that index is the key stored with the
            /// section in es.m_dicSelection.
            /// </summary>
            public override void Execute(DyEventScheduler es)
            {
                int characterIdx = es.GetCharacterIndex(m_part.Get());
                es.m_dicSelection.Add(characterIdx, m_section);
            }
            public override eType GetSkipType { get { return eType.Always; } }
        }
        //---------------------------------------------------------------------
        // 選択肢クリア
        //---------------------------------------------------------------------
        public class ClearSelection : SchedulerBaseWithPart
        {
            public ClearSelection(int part)
                : base(part)
            {
            }
            public ClearSelection(string[] param)
                : this(int.Parse(param[0]))
            {
            }
            /// <summary>
            /// Clears the selection entries for this part through the scheduler's shared routine.
            /// </summary>
            public override void Execute(DyEventScheduler es)
            {
                es.DoClearSelection(m_part.Get());
            }
            public override eType GetSkipType { get { return eType.Always; } }
        }
        //---------------------------------------------------------------------
        // 選択肢の監視状態をON
        //---------------------------------------------------------------------
        public class StartSelection : SchedulerBase
        {
            public StartSelection()
            {
            }
            public StartSelection(string[] param)
            {
            }
            /// <summary>
            /// Turns selection watching on; WaitSelection also sets this flag itself, so this
            /// command is needed only when watching starts before the wait.
            /// </summary>
            public override void Execute(DyEventScheduler es)
            {
                es.m_isInSelection = true;
            }
            public override eType GetSkipType { get { return eType.Always; } }
        }
        //---------------------------------------------------------------------
        // 選択肢の監視状態をOFF
        //---------------------------------------------------------------------
        public class EndSelection : SchedulerBase
        {
            public EndSelection()
            {
            }
            public EndSelection(string[] param)
            {
            }
            /// <summary>
            /// Turns watching off and calls DoClearSelection with -1 instead of a specific part.
            /// </summary>
            public override void Execute(DyEventScheduler es)
            {
                es.m_isInSelection = false;
                es.DoClearSelection(-1);
            }
            public override eType GetSkipType { get { return eType.Always; } }
        }
        //---------------------------------------------------------------------
        // 選択肢の監視が終了するまで待機
        //---------------------------------------------------------------------
        public class WaitSelection : SchedulerBase
        {
            public WaitSelection()
            {
            }
            public WaitSelection(string[] param)
            {
            }

            /// <summary>
            /// Waits until some command or handler sets es.m_nextSection to a non-null value. If
            /// m_nextSection is already set on entry, the loop body never runs and the coroutine
            /// ends without yielding a frame.
            /// </summary>
            public override System.Collections.IEnumerator ExecuteCoroutine(DyEventScheduler es)
            {
                // 監視状態中である
                es.m_isInSelection = true;

                while (es.m_nextSection == null)
                {
                    // スキップ検出
                    if (es.m_isInRapidSkip)
                    {
                        Skip(es);
                        yield break;
                    }

                    yield return null;
                }
            }

            public override void Skip(DyEventScheduler es)
            {
                // Jumps to whatever es.GetFirstSection returns, replacing any choice that was
                // still pending.
                es.m_nextSection = es.GetFirstSection();
            }
            public override eType GetSkipType { get { return eType.Always; } }
            public override bool IsCoroutine { get { return true; } }
        }
        //---------------------------------------------------------------------
        // スキップ終点命令
        //---------------------------------------------------------------------
        public class SkipEnd : SchedulerBase
        {
            /// <summary>
            /// Position recorded once during Initialize; it stays 0 if Initialize has not run
            /// before Execute.
            /// </summary>
            private int m_skipPos;

            public SkipEnd()
            {
            }
            public SkipEnd(string[] param)
            {
            }
            /// <summary>
            /// es.CountSkipEnd is called once per SkipEnd during initialization, and its result is
            /// kept so Execute can report the same position.
            /// </summary>
            public override bool Initialize(DyEventScheduler es)
            {
                m_skipPos = es.CountSkipEnd();
                return true;
            }

            public override void Execute(DyEventScheduler es)
            {
                // Reports the stored position to the scheduler rather than asking again at run
                // time.
                es.ProgressSkipEnd(m_skipPos);
            }
            public override eType GetSkipType { get { return eType.Always; } }
        }

        //---------------------------------------------------------------------
        // キャラクター関係性による条件分岐
        // [引数1]比較対象
        // [引数2]基準点
        // [引数3]どのようならと判断するか
        //---------------------------------------------------------------------
        public class CharaRelationIf : SchedulerBase
        {
            /// <summary>
            /// Part whose character's relation list is read.
            /// </summary>
            private readonly int m_part;
            /// <summary>
            /// Part whose character index is used as the position in that relation list.
            /// </summary>
            private readonly int m_target;
            private readonly DyConst.CharacterRelation m_relation;

            /// <summary>
            /// The string form reads [0] part, [1] target part and [2] an integer cast to
            /// DyConst.CharacterRelation.
            /// </summary>
            public CharaRelationIf(int part, int target, DyConst.CharacterRelation relation)
            {
                m_part = part;
                m_target = target;
                m_relation = relation;
            }
            public CharaRelationIf(string[] param)
                : this(int.Parse(param[0]), int.Parse(param[1]), (DyConst.CharacterRelation)(int.Parse(param[2])))
            {
            }

            /// <summary>
            /// Publishes the result through IfTerms.CharacterRelation and always returns false.
            /// </summary>
            public override bool IsAction(DyEventScheduler es)
            {
                //比較対象のいずれか一方のパートにキャラクターが未配置の状態なら
                //条件不成立として扱う
                if ((es.IsValidPart(m_part) == false)
                    || (es.IsValidPart(m_target) == false))
                {
                    es.SetAction(IfTerms.CharacterRelation, false);
                    return false;
                }

                //m_targetを対象にm_part番目に指定されているキャラクターが
                //どのような関係性にあるのか確認
                int chara = es.GetCharacterIndex(m_part);
                // Both parts are turned into character indices; the target index is then used
                // directly as a position in the relation list.
                int target = es.GetCharacterIndex(m_target);
                CharacterDatabase database = LanbeTix.SingletonBehaviour<Database>.Instance.chara;
                CharacterData my = database.GetData_(chara);
                bool flag = false;
                // A null relation list, or a target index outside it, counts as no match. Example:
                // with a list of 3 entries, target 2 compares entry 2, while target 5 gives false.
                if ((my.relation_ != null) && (target < my.relation_.Count))
                {
                    flag = my.relation_[target] == m_relation;
                }
                es.SetAction(IfTerms.CharacterRelation, flag);

                return false;
            }

            public override eType GetSkipType { get { return eType.Always; } }
        }
        //---------------------------------------------------------------------
        // キャラクター関係性による条件終了
        //---------------------------------------------------------------------
        public class CharaRelationEndIf : SchedulerBase
        {
            public CharaRelationEndIf()
            {
            }
            public CharaRelationEndIf(string[] param)
            {
            }

            /// <summary>
            /// Sets the CharacterRelation flag back to true, ending the branch opened by
            /// CharaRelationIf.
            /// </summary>
            public override bool IsAction(DyEventScheduler es)
            {
                es.SetAction(IfTerms.CharacterRelation, true);
                return false;
            }
            public override eType GetSkipType { get { return eType.Always; } }
        }
        //---------------------------------------------------------------------
        // キャラクターリストに含まれているかで分岐
        // [引数1]キャラクターID
        //---------------------------------------------------------------------
        public class CharaIf : SchedulerBase
        {
            /// <summary>
            /// Characters to test against; the comparison is a linear search.
            /// </summary>
            private readonly Character.Enum[] m_charaList;
            private readonly int m_part;
            /// <summary>
            /// false inverts the test, so the condition holds when the character is not in the
            /// list.
            /// </summary>
            private readonly bool m_isMatch;

            public CharaIf(int part, Character.Enum[] charaList, bool isMatch)
            {
                m_part = part;
                m_charaList = charaList;
                m_isMatch = isMatch;
            }
            /// <summary>
            /// Parameter layout: [0] part, [1] character list read by ParseCharacterList, [2] match
            /// flag read by ParseBool.
            /// </summary>
            public CharaIf(string[] param)
                : this(int.Parse(param[0]), ParseCharacterList(param[1]), ParseBool(param[2]))
            {
            }
            public override bool IsAction(DyEventScheduler es)
            {
                if (es.IsValidPart(m_part) == false)
                {
                    // An empty part makes the condition false whatever m_isMatch is; the inversion
                    // is applied only when a character exists.
                    es.SetAction(IfTerms.Character, false);
                    return false;
                }

                DyPlayerBase chara = es.GetCharacterCommonScript(m_part);
                Character.Enum id = (Character.Enum)(chara.CharacterID);
                bool flag = false;
                for (int i = 0; i < m_charaList.Length; ++i)
                {
                    if (id == m_charaList[i])
                    {
                        flag = true;
                        break;
                    }
                }

                // Example: list {A, B}, character B, m_isMatch false. The search finds B so flag
                // is true, and true == false publishes false.
                es.SetAction(IfTerms.Character, flag == m_isMatch);

                return false;
            }

            public override eType GetSkipType { get { return eType.Always; } }
        }
        //---------------------------------------------------------------------
        // キャラクターリストに含まれているかチェック終了
        //---------------------------------------------------------------------
        public class CharaEndIf : SchedulerBase
        {
            public CharaEndIf()
            {
            }
            public CharaEndIf(string[] param)
            {
            }

            /// <summary>
            /// Sets the Character flag back to true, ending the branch opened by CharaIf.
            /// </summary>
            public override bool IsAction(DyEventScheduler es)
            {
                es.SetAction(IfTerms.Character, true);
                return false;
            }
            public override eType GetSkipType { get { return eType.Always; } }
        }

        //---------------------------------------------------------------------
        // 対象のキャストがパート内に存在するかチェック
        //---------------------------------------------------------------------
        public class ExistCastIf : SchedulerBase
        {
            private readonly int m_part;
            /// <summary>
            /// true checks that a character is present; false checks that the part is empty.
            /// </summary>
            private readonly bool m_isExist;

            public ExistCastIf(int part, bool isExist)
            {
                m_part = part;
                m_isExist = isExist;
            }
            public ExistCastIf(string[] param)
                : this(int.Parse(param[0]), ParseBool(param[1]))
            {
            }

            /// <summary>
            /// Example: with m_isExist false and an empty part, exist is false, so false == false
            /// publishes true.
            /// </summary>
            public override bool IsAction(DyEventScheduler es)
            {
                bool exist = es.IsValidPart(m_part);
                bool flag = (exist == m_isExist);
                es.SetAction(IfTerms.ExistCast, flag);

                return false;
            }

            public override eType GetSkipType { get { return eType.Always; } }
        }
        //---------------------------------------------------------------------
        // パート内に存在するかチェック終了
        //---------------------------------------------------------------------
        public class ExistCastEndIf : SchedulerBase
        {
            public ExistCastEndIf()
            {
            }
            public ExistCastEndIf(string[] param)
            {
            }

            /// <summary>
            /// Sets the ExistCast flag back to true, ending the branch opened by ExistCastIf.
            /// </summary>
            public override bool IsAction(DyEventScheduler es)
            {
                es.SetAction(IfTerms.ExistCast, true);
                return false;
            }
            public override eType GetSkipType { get { return eType.Always; } }
        }
        #endregion

        #region サウンドコントロール
        //---------------------------------------------------------------------
        // ボイス再生
        //---------------------------------------------------------------------
        public class PlayVoice : SchedulerBase
        {
            /// <summary>
            /// Voice label handed to AddVoiceFile during initialization and to GameSound.PlayVoice
            /// at run time.
            /// </summary>
            private string m_voiceName;
            private readonly int m_channel;

            public PlayVoice(string voiceName, int channel)
            {
                m_voiceName = voiceName;
                m_channel = channel;
            }
            public PlayVoice(string[] param)
                : this(param[0], int.Parse(param[1]))
            {
            }

            /// <summary>
            /// Registers the voice file with the scheduler during initialization, before any
            /// Execute, so the data is listed ahead of playback.
            /// </summary>
            public override bool Initialize(DyEventScheduler es)
            {
                es.AddVoiceFile(m_voiceName);

                return true;
            }

            public override void Execute(DyEventScheduler es)
            {
                // Plays on the given channel within the scheduler's voice group at volume 1.0f.
                GameSound.PlayVoice(m_channel, es.m_voiceGroupID, m_voiceName, 1.0f);
            }
        }
        //---------------------------------------------------------------------
        // ボイス再生（キャラクター別ラベル）
        //---------------------------------------------------------------------
        public class PlayCharacterVoice : SchedulerBaseWithPart
        {
            /// <summary>
            /// Starts as the base label and is replaced in Initialize by the character-specific
            /// label, which is why it is not readonly.
            /// </summary>
            private string m_voiceName;
            private readonly int m_channel;

            public PlayCharacterVoice(int part, string voiceName, int channel)
                : base(part)
            {
                m_voiceName = voiceName;
                m_channel = channel;
            }
            public PlayCharacterVoice(string[] param)
                : this(int.Parse(param[0]), param[1], int.Parse(param[2]))
            {
            }

            /// <summary>
            /// Builds the label from the part's character index and registers that label. An empty
            /// part returns false, so the command is skipped and no file is added.
            /// </summary>
            public override bool Initialize(DyEventScheduler es)
            {
                if (es.IsValidPart(m_part.Get()))
                {
                    int characterIdx = es.GetCharacterIndex(m_part.Get());
                    m_voiceName = GameSound.MakeCharacterLabel(characterIdx, m_voiceName);

                    //再生に必要なデータのダウンロード
                    es.AddVoiceFile(m_voiceName);

                    return true;
                }

                return false;
            }

            /// <summary>
            /// Plays the label built in Initialize, so Initialize must have run first.
            /// </summary>
            public override void Execute(DyEventScheduler es)
            {
                GameSound.PlayVoice(m_channel, es.m_voiceGroupID, m_voiceName, 1.0f);
            }
        }
        //---------------------------------------------------------------------
        // 指定チャネルのボイス停止
        //---------------------------------------------------------------------
        public class StopVoice : SchedulerBase
        {
            private readonly int m_channel;

            public StopVoice(int channel)
            {
                m_channel = channel;
            }
            /// <summary>
            /// Parameter layout: [0] voice channel.
            /// </summary>
            public StopVoice(string[] param)
                : this(int.Parse(param[0]))
            {
            }

            public override void Execute(DyEventScheduler es)
            {
                GameSound.StopVoice(m_channel);
            }
        }
        //---------------------------------------------------------------------
        // 指定チャネルのボイス再生終了まで待機
        //---------------------------------------------------------------------
        public class WaitVoice : SchedulerBase
        {
            /// <summary>
            /// Protected so WaitVoiceWithSkip can poll the same channel.
            /// </summary>
            protected readonly int m_channel;

            public WaitVoice(int channel)
            {
                m_channel = channel;
            }
            public WaitVoice(string[] param)
                : this(int.Parse(param[0]))
            {
            }

            /// <summary>
            /// Polls once per frame until the channel stops. Under rapid skip it stops waiting but
            /// leaves the voice playing. If nothing is playing on entry, it ends without yielding a
            /// frame.
            /// </summary>
            public override System.Collections.IEnumerator ExecuteCoroutine(DyEventScheduler es)
            {
                while (GameSound.IsPlayingVoice(m_channel))
                {
                    // スキップ検出
                    if (es.m_isInRapidSkip)
                    {
                        yield break;
                    }

                    yield return null;
                }
            }
            public override bool IsCoroutine { get { return true; } }
        }

        //---------------------------------------------------------------------
        // 指定チャネルのボイス再生終了まで待機（飛ばす指定で対応）
        //---------------------------------------------------------------------
        public class WaitVoiceWithSkip : WaitVoice
        {
            /// <summary>
            /// Inherits IsCoroutine true from WaitVoice and replaces only the waiting loop.
            /// </summary>
            public WaitVoiceWithSkip(int channel)
                : base(channel)
            {
            }
            public WaitVoiceWithSkip(string[] param)
                : base(param)
            {
            }

            /// <summary>
            /// Unlike the base class, it reacts to a tap rather than to rapid skip, and it cuts the
            /// voice instead of letting it continue.
            /// </summary>
            public override System.Collections.IEnumerator ExecuteCoroutine(DyEventScheduler es)
            {
                while (GameSound.IsPlayingVoice(m_channel))
                {
                    // タップによる飛ばし検出
                    if (es.IsTapSkip())
                    {
                        // ボイスはすぐに切る（演出飛ばしで対応出来ないないため）
                        es.SkipMouth();
                        GameSound.StopVoice(m_channel);

                        // タップしたらすぐにもとに戻る
                        yield return null;
                        yield break;
                    }

                    yield return null;
                }
            }
        }
        //---------------------------------------------------------------------
        // BGMを再生
        //---------------------------------------------------------------------
        public class PlayBGM : SchedulerBase
        {
            private readonly int m_bgmID;

            public PlayBGM(int id)
            {
                m_bgmID = id;
            }
            public PlayBGM(string[] param)
                : this(int.Parse(param[0]))
            {
            }

            public override void Execute(DyEventScheduler es)
            {
                // Calls the scene's PlayBGM with false as the second argument.
                DyScene.Instance.PlayBGM(m_bgmID, false);
            }

            /// <summary>
            /// BGM commands share eType.BGM; PlayBGM reports its BGM ID as the type index.
            /// </summary>
            public override eType GetSkipType { get { return eType.BGM; } }
            /// <summary>
            /// StopBGM reports -1 under the same eType, so the two share a skip category but have
            /// different indices.
            /// </summary>
            public override int GetTypeIndex { get { return m_bgmID; } }
        }
        //---------------------------------------------------------------------
        // BGMを停止
        //---------------------------------------------------------------------
        public class StopBGM : SchedulerBase
        {
            private readonly float m_fadeSecond;

            /// <summary>
            /// Fade time in seconds passed to the scene's StopBGM.
            /// </summary>
            public StopBGM(float fadeSecond)
            {
                m_fadeSecond = fadeSecond;
            }
            public StopBGM(string[] param)
                : this(float.Parse(param[0]))
            {
            }

            public override void Execute(DyEventScheduler es)
            {
                DyScene.Instance.StopBGM(m_fadeSecond);
            }

            public override eType GetSkipType { get { return eType.BGM; } }
            public override int GetTypeIndex { get { return -1; } }
        }
        //---------------------------------------------------------------------
        // ジングルを再生
        //---------------------------------------------------------------------
        public class PlayJingle : SchedulerBase
        {
            private readonly int m_jingleID;

            public PlayJingle(int id)
            {
                m_jingleID = id;
            }
            public PlayJingle(string[] param)
                : this(int.Parse(param[0]))
            {
            }
            public override void Execute(DyEventScheduler es)
            {
                GameSound.PlayJingle(m_jingleID);
            }
            /// <summary>
            /// Jingle commands use eType.Jingle; the jingle ID is the index here, and StopJingle
            /// reports -1.
            /// </summary>
            public override eType GetSkipType { get { return eType.Jingle; } }
            public override int GetTypeIndex { get { return m_jingleID; } }
        }
        //---------------------------------------------------------------------
        // ジングル停止
        //---------------------------------------------------------------------
        public class StopJingle : SchedulerBase
        {
            public StopJingle()
            {
            }
            public StopJingle(string[] param)
            {
            }
            public override void Execute(DyEventScheduler es)
            {
                GameSound.StopJingle();
            }

            public override eType GetSkipType { get { return eType.Jingle; } }
            public override int GetTypeIndex { get { return -1; } }
        }
        //---------------------------------------------------------------------
        // SE再生
        //---------------------------------------------------------------------
        public class PlaySE : SchedulerBase
        {
            /// <summary>
            /// Sound ID cast directly from the script integer without a range check.
            /// </summary>
            private readonly GameSound.SeID m_seID;
            private readonly int m_channel;

            public PlaySE(GameSound.SeID id, int channel)
            {
                m_seID = id;
                m_channel = channel;
            }
            /// <summary>
            /// Parameter layout: [0] sound ID as an integer, [1] channel.
            /// </summary>
            public PlaySE(string[] param)
                : this((GameSound.SeID)(int.Parse(param[0])), int.Parse(param[1]))
            {
            }
            public override void Execute(DyEventScheduler es)
            {
                GameSound.PlaySE(m_seID, m_channel);
            }
        }

        //---------------------------------------------------------------------
        // SE停止
        //---------------------------------------------------------------------
        public class StopSE : SchedulerBase
        {
            private readonly int m_channel;

            public StopSE(int channel)
            {
                m_channel = channel;
            }
            public StopSE(string[] param)
                : this(int.Parse(param[0]))
            {
            }
            /// <summary>
            /// Stops the given channel through GameSound.StopExtraSE.
            /// </summary>
            public override void Execute(DyEventScheduler es)
            {
                GameSound.StopExtraSE(m_channel);
            }
        }

        //---------------------------------------------------------------------
        // 追加SE再生
        //---------------------------------------------------------------------
        public class PlayExtraSE : SchedulerBase
        {
            /// <summary>
            /// Sound name as a string, unlike PlaySE's numeric ID, passed to the scene sound
            /// manager.
            /// </summary>
            private readonly string m_seID;
            private readonly int m_channel;

            public PlayExtraSE(string id, int channel)
            {
                m_seID = id;
                m_channel = channel;
            }
            public PlayExtraSE(string[] param)
                : this(param[0], int.Parse(param[1]))
            {
            }

            /// <summary>
            /// Sets es.m_isUseExtraSe during initialization, before any Execute runs.
            /// </summary>
            public override bool Initialize(DyEventScheduler es)
            {
                //追加SE利用情報をON
                es.m_isUseExtraSe = true;

                return true;
            }
            public override void Execute(DyEventScheduler es)
            {
                //追加SEを再生する上で必要なパッケージがシーンのものとは異なるため
                //event用に個別で登録したものを使って再生する
                DySoundManager.Bank bank = es.m_useBankList[0];
                DyScene.Instance.SoundManager.PlayExtraSE(bank, m_seID, m_channel);

            }
        }

        //--------------------------------------------------------------------
        //  追加SE再生終了まで待機
        //---------------------------------------------------------------------
        public partial class WaitExtraSE : SchedulerBase
        {
            private readonly int m_channel;

            public WaitExtraSE(int channel)
            {
                m_channel = channel;
            }
            public WaitExtraSE(string[] param)
                : this(int.Parse(param[0]))
            {
            }

            /// <summary>
            /// Polls each frame until the SE channel stops or rapid skip begins. The
            /// non-short-circuit &amp; evaluates both checks every time, and the coroutine ends
            /// without yielding if either already fails on entry.
            /// </summary>
            public override System.Collections.IEnumerator ExecuteCoroutine(DyEventScheduler es)
            {
                while ((GameSound.IsPlayingSE(m_channel))
                    & (es.m_isInRapidSkip == false))
                {
                    yield return null;
                }
            }
        }
        #endregion
    }
}
