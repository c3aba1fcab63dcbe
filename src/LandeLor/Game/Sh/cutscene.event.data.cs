/*
 * A cutscene event keyed by frame, with a type and optional int and string argument arrays.
 * Properties have private setters, so an event stays fixed once built. Each overload chains to the
 * base constructor, which sets both arrays to null, and then fills only the arrays it takes.
 * Arrays passed in are stored by reference, while the scalar overloads build new arrays in
 * argument order.
 */
using UnityEngine;

namespace LandeLor.Game.Sh
{
	public class CutSceneEventData
	{
		public enum EventType : int
		{
			Caption_On,
			Caption_Off,
			Fade,
			Mask,
		}

		/// <summary>
		/// Int constants kept on the class.
		/// </summary>
		public const int FADETYPE_IN = 0;
		public const int FADETYPE_OUT_WHITE = 1;

		public int frame
		{
			get;
			private set;
		}

		public EventType eventType
		{
			get;
			private set;
		}

		public string[] strArgs
		{
			get;
			private set;
		}

		public int[] intArgs
		{
			get;
			private set;
		}

		/// <summary>
		/// Both arrays start as null, so readers must check them before indexing.
		/// </summary>
		public CutSceneEventData(int frm, EventType et)
		{
			frame = frm;
			eventType = et;
			intArgs = null;
			strArgs = null;
		}

		public CutSceneEventData(int frm, EventType et, string[] args)
			: this(frm, et)
		{
			strArgs = args;
		}

		public CutSceneEventData(int frm, EventType et, int[] args)
			: this(frm, et)
		{
			intArgs = args;
		}

		public CutSceneEventData(int frm, EventType et, int[] iargs, string[] sargs)
			: this(frm, et)
		{
			intArgs = iargs;
			strArgs = sargs;
		}

		public CutSceneEventData(int frm, EventType et, int iarg)
			: this(frm, et)
		{
			// A single int becomes a one-element array and the string array stays null.
			intArgs = new int[] { iarg };
			strArgs = null;
		}

		public CutSceneEventData(int frm, EventType et, int iarg1, int iarg2)
			: this(frm, et)
		{
			intArgs = new int[] { iarg1, iarg2 };
			strArgs = null;
		}

		public CutSceneEventData(int frm, EventType et, int iarg, string sarg)
			: this(frm, et)
		{
			intArgs = new int[] { iarg };
			strArgs = new string[] { sarg };
		}

		public CutSceneEventData(int frm, EventType et, int iarg, string sarg1, string sarg2)
			: this(frm, et)
		{
			intArgs = new int[] { iarg };
			strArgs = new string[] { sarg1, sarg2 };
		}

		/// <summary>
		/// Ints and strings keep their argument order, e.g. iarg1 at intArgs[0] and sarg2 at
		/// strArgs[1].
		/// </summary>
		public CutSceneEventData(int frm, EventType et, int iarg1, int iarg2, string sarg1, string sarg2)
			: this(frm, et)
		{
			intArgs = new int[] { iarg1, iarg2 };
			strArgs = new string[] { sarg1, sarg2 };
		}

		public CutSceneEventData(int frm, EventType et, int iarg1, int iarg2, int iarg3, string sarg1, string sarg2)
			: this(frm, et)
		{
			intArgs = new int[] { iarg1, iarg2, iarg3 };
			strArgs = new string[] { sarg1, sarg2 };
		}

		public CutSceneEventData(int frm, EventType et, int iarg1, int iarg2, int iarg3, int iarg4, string sarg1, string sarg2)
			: this(frm, et)
		{
			intArgs = new int[] { iarg1, iarg2, iarg3, iarg4 };
			strArgs = new string[] { sarg1, sarg2 };
		}
	}
}
