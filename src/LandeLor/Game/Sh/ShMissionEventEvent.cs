/*
 * Defines mission events as time-stamped entries that run a callback when fired. The action
 * variant reads an action code and four integer arguments from the current XML element and keeps
 * the action callback supplied at creation, which Callback then invokes with the event itself.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace LandeLor.Game.Sh
{
	// イベント.
	public abstract class ShMissionEventData
	{
		protected ShMissionEventData()
		{
		}

		public MissionEventType eventType { get; protected set; }

		public float time { get; protected set; }

		public abstract void Callback();
	}

	// ギミック処理をコールバック呼び出しにするやつ.
	public class ShMissionEventData_Action : ShMissionEventData
	{
		private ShMissionEventData_Action()
		{
			eventType = MissionEventType.Action;
		}

		public MissionEventAction action { get; private set; }

		private ShMissionActionDelegate callback { get; set; }

		public List<int> iArgs { get; private set; }

		/// <summary>
		/// Missing attributes read as 0, so iArgs always holds exactly four values.
		/// </summary>
		public static ShMissionEventData_Action Create(System.Xml.XmlReader reader, float time_, ShMissionEventCallbacks callbacks_)
		{
			ShMissionEventData_Action ret = new ShMissionEventData_Action();

			ret.time = time_;
			ret.action = (MissionEventAction)LanbeTix.XmlUtil.GetIntAttribute(reader, "action", 0);

			// 入れ物.
			ret.iArgs = new List<int>(4);
			ret.iArgs.Add(LanbeTix.XmlUtil.GetIntAttribute(reader, "i0", 0));
			ret.iArgs.Add(LanbeTix.XmlUtil.GetIntAttribute(reader, "i1", 0));
			ret.iArgs.Add(LanbeTix.XmlUtil.GetIntAttribute(reader, "i2", 0));
			ret.iArgs.Add(LanbeTix.XmlUtil.GetIntAttribute(reader, "i3", 0));

			ret.callback = callbacks_.actionCallback;

			return ret;
		}

		/// <summary>
		/// Does nothing when no action callback was supplied.
		/// </summary>
		public override void Callback()
		{
			if (null != callback)
			{
				callback.Invoke(this);
			}
		}
	}
}
