// Stand-in for UnityEngine.WrapMode (Unity engine): how an animation behaves past its end.
namespace UnityEngine
{
	/// <summary>
	/// Animation wrap mode, with Unity's values.
	/// </summary>
	public enum WrapMode
	{
		/// <summary>Use the mode set higher up (clip or curve default).</summary>
		Default = 0,
		/// <summary>Stop when the end is reached.</summary>
		Once = 1,
	}
}
