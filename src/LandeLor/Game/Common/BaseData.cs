/*
 * Holds the integer ID shared by data classes. The copy constructor takes it from src through
 * CopyTo, so src must not be null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LandeLor.Game.Common
{
	//共通基本データクラス
	public class BaseData : IBaseData
	{
		private int m_id = -1;
		public int id { get { return m_id; } }

		// 名前
		public virtual string name { get { return string.Empty; } }

		public BaseData( int id )
		{
			m_id = id;
		}
		public BaseData( BaseData src )
		{
			src.CopyTo( this );
		}

        public void CopyTo( BaseData dest )
        {
            dest.m_id = id;
        }

	}

}	// namespace LandeLor.Game.Common
