using UnityEngine;
using LandeLor.Core;

namespace EvnoLix
{
	/// <summary>
	/// Object Empty Scene UNIT TEST.
	/// </summary>
	public class TestScene : MainSceneBase
	{
	}
}
