using LandeLor.Game.Common;
namespace LandeLor.Game.Dy
{
	/// <summary>
	/// どの子からもTemp&Talkの共通シーンでRestartやエントリー後トランジション等に進むので、
	/// ここからRootにアクセスするようにしていきます。
	/// </summary>
	public class TrainingChild : MenuBase
	{
		/// <summary>
		/// Cached after the first non-null lookup, and a null result is retried. tempDatabase
		/// requires root to be non-null.
		/// </summary>
		private TrainingRoot m_root = null;

		/// <summary>
		/// 親クラスを取ります。
		/// </summary>
		public TrainingRoot root
		{
			get
			{
				if(m_root == null)
				{
					m_root = TransitionManager.Get(LandeLor.Game.Common.UIAssetManager.Type.TrainingRoot) as TrainingRoot;
				}

				return m_root;
			}
		}

		/// <summary>
		/// Roots the database.
		/// </summary>
		/// <value>The root database.</value>
		public TrnTempDatabase tempDatabase
		{
			get
			{ 
				return root.tempDatabase;
			}
		}
	}
}
