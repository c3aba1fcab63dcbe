/*
 * Tracks where enemy bullets and enemies are on a 25 by 17 grid of half-unit cells covering x from
 * -6 to 6 and z from -6 to 2, and answers movement questions from it. Callers reset all counts
 * with Clear, then register bullets, enemies and continuous hazards through the Add methods.
 * Counts only grow until the next Clear. The queries read cells behind a position, meaning lower
 * z: threat counts per side, free-cell lists, and SearchSafetyPosition, which picks a safe cell at
 * least two columns left or right and returns a MOVE_ code with that cell's position.
 */
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;

namespace LandeLor.Game.Sh
{
/// <summary>
/// Counters for one grid cell. position is the cell centre, set at construction.
/// </summary>
public class DangerAreaInfo
{
	public Vector3 position { get; private set; }
	public int bullet { get; private set; }
	public int enemy { get; private set; }
	/// <summary>
	/// Counts entries added with cont set. Those entries also raise bullet or enemy, so IsSafety
	/// already treats them as danger.
	/// </summary>
	public int coninuous { get; private set; }

	public DangerAreaInfo(Vector3 posi)
	{
		position = posi;
		coninuous = 0;
		bullet = 0;
		enemy = 0;
	}

	public void AddBullet(bool cont = false)
	{
		bullet++;
		if (cont)
			coninuous++;
	}

	public void AddEnemy(bool cont = false)
	{
		enemy++;
		if (cont)
			coninuous++;
	}

	public void Clear()
	{
		bullet = 0;
		enemy = 0;
		coninuous = 0;
	}

	/// <summary>
	/// A cell is safe only while both bullet and enemy are zero; coninuous is not checked
	/// separately.
	/// </summary>
	public bool IsSafety()
	{
		if (0 < enemy) return false;
		if (0 < bullet) return false;
		return true;
	}
}

public class ShDangerAreaManager
{
	const float AREA_SIZE = 0.5f;
	const float START_X = -6f;
	const float END_X = 6f;
	const float START_Z = -6f;
	const float END_Z = 2f;

	/// <summary>
	/// 25 = (END_X - START_X) / AREA_SIZE + 1 columns and 17 = (END_Z - START_Z) / AREA_SIZE + 1
	/// rows, so cell centres include both ends.
	/// </summary>
	const int WIDTH = 25;
	const int DEPTH = 17;

	const int MOVE_STAY = 0;
	const int MOVE_LEFT = 1;
	const int MOVE_RIGHT = 2;
	const int MOVE_BACK = 3;

	/// <summary>
	/// Indexed [z][x]: the outer list holds rows by z, and each inner list holds columns by x.
	/// </summary>
	List<List<DangerAreaInfo>> mAreaList;
	/// <summary>
	/// Registrations that fell wholly outside the grid; only ToString reports them.
	/// </summary>
	int mBulletOutOfRangeCount;
	int mEnemyOutOfRangeCount;

	//! コンストラクタ
	public ShDangerAreaManager()
	{
		mAreaList = new List<List<DangerAreaInfo>>();
		for(var iz = 0; iz < DEPTH; ++iz)
		{
			var xlist = new List<DangerAreaInfo>(WIDTH);
			// Cell centres run -6, -5.5 and so on up to 6 in x, and from -6 to 2 in z.
			var z = (float)iz * AREA_SIZE + START_Z;
			for(var ix = 0; ix < WIDTH; ++ix)
			{
				var x = (float)ix * AREA_SIZE + START_X;
				var areaInfo = new DangerAreaInfo(new Vector3(x, 0f, z ));
				xlist.Add(areaInfo);
			}
			mAreaList.Add(xlist);
		}
	}

	DangerAreaInfo GetAreaInfo(Vector3 posi)
	{
		int ax, az;
		if(!GetAreaPosition(posi, out ax, out az))
			return null;
		return GetAreaInfo(ax, az);
	}

	DangerAreaInfo GetAreaInfo(int ax, int az)
	{
		var zlist = mAreaList[az];
		var areaInfo = zlist[ax];
		return areaInfo;
	}

	//! グリッド座標を得る
	bool GetAreaPosition(Vector3 posi, out int ax, out int az)
	{
		// Shifting by half a cell puts cell boundaries at centre plus or minus 0.25: x = -5.76
		// gives index 0, while -5.75 gives 1. The int cast truncates toward zero, so x down to
		// just above -6.75 also gives 0.
		float x = posi.x - (START_X-0.25f);
		float z = posi.z - (START_Z-0.25f);

		x /= AREA_SIZE;
		z /= AREA_SIZE;
		ax = (int)x;
		az = (int)z;
		// ax and az are set even when false is returned; AddContinousDanger uses them anyway
		// before clamping.
		return IsLegal(ax, az);
	}

	bool IsLegal(int ax, int az)
	{
		if(WIDTH <= ax || ax < 0)
			return false;
		if(DEPTH <= az || az < 0)
			return false;
		return true;
	}

	void ForEach(System.Action<DangerAreaInfo> action)
	{
		for(var iz = 0; iz < mAreaList.Count; ++iz)
		{
			var xlist = mAreaList[iz];
			for(var ix = 0; ix < xlist.Count; ++ix)
			{
				var areaInfo = xlist[ix];
				action(areaInfo);
			}
		}
	}

	int ClampX(int ax)
	{
		if(ax < 0) return 0;
		if(ax >= WIDTH) return WIDTH-1;
		return ax;
	}
	int ClampZ(int az)
	{
		if(az < 0) return 0;
		if(az >= DEPTH) return DEPTH-1;
		return az;
	}

	//! クリア
	public void Clear()
	{
		ForEach((areaInfo) => areaInfo.Clear());
		mEnemyOutOfRangeCount = 0;
		mBulletOutOfRangeCount = 0;
	}

	//! 弾を登録
	public void AddBullet(ShBulletObjectEnemy bullet)
	{
		if(null == bullet.boxCollider)
		{
			AddBullet(bullet.position);
			return;
		}

		// Scales the collider by localScale only, ignoring rotation, then samples the box from its
		// min corner in AREA_SIZE steps. For example, a 0.7-wide box is sampled at its start and
		// at start + 0.5.
		var localBoxColliderCenter = Vector3.Scale(bullet.boxCollider.center, bullet.transform.localScale);
		var localBoxColliderSize = Vector3.Scale(bullet.boxCollider.size, bullet.transform.localScale);
		var boxStart = bullet.position + localBoxColliderCenter - localBoxColliderSize * 0.5f;
		var boxEnd = boxStart + localBoxColliderSize;
		var offset = Vector3.zero;
		var isEntry = false;
		for(var ix = boxStart.x; ix <= boxEnd.x; ix += AREA_SIZE)
		{
			for(var iz = boxStart.z; iz <= boxEnd.z; iz += AREA_SIZE)
			{
				offset.x = ix;
				offset.z = iz;
				var areaInfo = GetAreaInfo(offset);
				if(null != areaInfo)
				{
					// Looks the cell up again by position and increments its bullet count once per
					// sample point that lands on the grid.
					AddBullet(offset);
					isEntry = true;
				}	
			}
		}

		// The bullet counts as out of range only when no sample point landed on the grid.
		if(!isEntry)
			mBulletOutOfRangeCount ++;
	}
	//! 弾を登録
	public void AddBullet(Vector3 posi)
	{
		var areaInfo = GetAreaInfo(posi);
		if(null == areaInfo)
		{
			mBulletOutOfRangeCount ++;
			return;
		}
		areaInfo.AddBullet();
	}

	//! 敵を登録
	public void AddEnemy(ShEnemyObject enemy)
	{
		var offset = Vector3.zero;
		var isEntry = false;
		// Steps across the collider bounds in AREA_SIZE increments and offsets each sample by the
		// enemy position before the lookup.
		var bounds = enemy.collision.colliderBounds;

		for(var ix = bounds.min.x; ix <= bounds.max.x; ix += AREA_SIZE)
		{
			for(var iz = bounds.min.z; iz <= bounds.max.z; iz += AREA_SIZE)
			{
				offset.x = ix;
				offset.z = iz;
				offset = offset + enemy.position;
				var areaInfo = GetAreaInfo(offset);
				if(null != areaInfo)
				{
					isEntry = true;
					areaInfo.AddEnemy();
				}
			}
		}

		if(!isEntry)
			mEnemyOutOfRangeCount ++;
	}

	/// <summary>
	/// Both corners are converted and clamped, so bounds partly off the grid are clipped to the
	/// edge cells. Bounds wholly off one side still mark the nearest edge row or column. Each
	/// covered cell gets a bullet count plus a coninuous count.
	/// </summary>
	public void AddContinousDanger(Bounds bounds)
	{
		int minx, minz;
		GetAreaPosition(bounds.min, out minx, out minz);
		int maxx, maxz;
		GetAreaPosition(bounds.max, out maxx, out maxz);

		minx = ClampX(minx);
		maxx = ClampX(maxx);
		minz = ClampZ(minz);
		maxz = ClampZ(maxz);

		for(var iz = minz; iz <= maxz; ++iz)
		{
			for(var ix = minx; ix <= maxx; ++ix)
			{
				var areaInfo = GetAreaInfo(ix, iz);
				areaInfo.AddBullet(true);
			}
		}
	}

	/// <summary>
	/// Returns cells with no bullets or enemies in row order starting from z = -6. The capacity
	/// covers all 425 cells.
	/// </summary>
	public List<DangerAreaInfo> MakeFreeAreaList()
	{
		var freeList = new List<DangerAreaInfo>(DEPTH*WIDTH);
		ForEach((areaInfo) => {
			if (areaInfo.IsSafety())
				freeList.Add(areaInfo);
		});
		return freeList;
	}

	/// <summary>
	/// Returns the cell only if it and up to three cells behind it (lower z) are safe. Rows off the
	/// grid are skipped, not treated as danger.
	/// </summary>
	DangerAreaInfo CheckSafetyArea(int ax, int az)
	{
		if(!IsLegal(ax, az))
			return null;
		var area = GetAreaInfo(ax, az);

		if(!area.IsSafety()) return null;
		for(var iz = 1; iz <= 3; ++iz)
		{
			if(IsLegal(ax, az - iz))
			{
				var target = GetAreaInfo(ax, az - iz);
				if(!target.IsSafety()) return null;
			}
		}

		return area;
	}

	/// <summary>
	/// Counts unsafe cells in columns ax - xRange to ax + xRange and rows az - 1 down to az -
	/// zRange, so the position's own row is excluded. Returns 0 when the position is off the grid.
	/// </summary>
	public int CalcAllThreatLevel(Vector3 position, int xRange, int zRange)
	{
		int ax, az;
		if(!GetAreaPosition(position, out ax, out az))
			return 0;
		int level = 0;
		for(var iz = -xRange; iz <= xRange; ++iz)
		{
			for(var ix = 1; ix <= zRange; ++ix)
			{
				var xx = ax + iz;
				//最初の位置が＋で始まっているので、あとはすべて‐方向で計算しないとおかしなことになる
				var zz = az - ix;
				if(IsLegal(xx, zz))
				{
					var area = GetAreaInfo(xx, zz);
					if(!area.IsSafety())
						++level;
				}
			}
		}
		return level;
	}

	/// <summary>
	/// Uses the same window as CalcAllThreatLevel, but the predicate decides which cells count.
	/// </summary>
	int CalcThreatLevelInner(Vector3 position, int xRange, int zRange, System.Func<DangerAreaInfo, bool> action)
	{
		int ax, az;
		if(!GetAreaPosition(position, out ax, out az))
			return 0;
		int level = 0;
		for(var iz = -xRange; iz <= xRange; ++iz)
		{
			for(var ix = 1; ix <= zRange; ++ix)
			{
				var xx = ax + iz;
				//最初の位置が＋で始まっているので、あとはすべて‐方向で計算しないとおかしなことになる
				var zz = az - ix;
				if(!IsLegal(xx, zz)) continue;
				var area = GetAreaInfo(xx, zz);
				if(action(area))
					++level;
			}
		}
		return level;
	}

	public int CalcBulletThreatLevel(Vector3 position, int xRange, int zRange)
	{
		return CalcThreatLevelInner(position, xRange, zRange, (info) => {
			if(0 < info.bullet)
				return true;
			return false;
		});
	}

	public int CalcEnemyThreatLevel(Vector3 position, int xRange, int zRange)
	{
		return CalcThreatLevelInner(position, xRange, zRange, (info) => {
			if(0 < info.enemy)
				return true;
			return false;
		});
	}

	//! 敵の視線を遮断するオブジェクトの多さを判定
	public bool CalcThreatLevel(Vector3 position, int width, int depth, out int leftLevel, out int rightLevel)
	{
		// Counts unsafe cells in the width columns on each side, excluding the position's own
		// column, over depth rows behind it. Returns true only if either side found any.
		leftLevel = 0;
		rightLevel = 0;
		int ax, az;
		if(!GetAreaPosition(position, out ax, out az))
			return false;

		for(var iz = 1; iz <= width; ++iz)
		{
			for(var ix = 1; ix <= depth; ++ix)
			{
				var lx = ax - iz;
				var rx = ax + iz;
				//最初の位置が＋で始まっているので、あとはすべて‐方向で計算しないとおかしなことになる
				var zz = az - ix;
				if(IsLegal(lx, zz))
				{
					var area = GetAreaInfo(lx, zz);
					if(!area.IsSafety())
						++leftLevel;
				}
				if(IsLegal(rx, zz))
				{
					var area = GetAreaInfo( rx, zz);
					if(!area.IsSafety())
						++rightLevel;
				}
			}
		}
		if(leftLevel + rightLevel <= 0)
			return false;
		return true;
	}

	/// <summary>
	/// Checks rows pz down to pz - depth inclusive, which is depth + 1 cells in one column.
	/// Off-grid rows are skipped, so a column wholly off the grid passes.
	/// </summary>
	bool CheckSafetyFowardArea(int px, int pz, int depth)
	{
		var begin = pz;
		var end = begin - depth;
		for(var zz = begin; zz >= end; --zz) 
		{
			if(!IsLegal(px, zz)) continue;
			var areaInfo = GetAreaInfo(px, zz);
			if(!areaInfo.IsSafety()) return false;
		}
		return true;
	}

	/// <summary>
	/// Scans columns starting two away from px: sideRange 3 tries px+2, px+3 and px+4, while -3
	/// tries px-2, px-3 and px-4. Returns the first on-grid cell whose column is clear for five
	/// rows behind, or null.
	/// </summary>
	public DangerAreaInfo SearchSafetySideArea(int px, int pz, int sideRange)
	{
		if(0 < sideRange)
		{
			var start = px + 2;
			var end = start + sideRange;
			for(var ix = start; ix < end; ++ix)
			{
				if(CheckSafetyFowardArea(ix, pz, 5))
				{
					if(IsLegal(ix, pz))
					{
						var areaInfo = GetAreaInfo(ix, pz);
						return areaInfo;
					}
				}
			}
		}else{
			var start = px - 2;
			var end = start + sideRange;

			for(var ix = start; ix > end; --ix)
			{
				if(CheckSafetyFowardArea(ix, pz, 5))
				{
					if(IsLegal(ix, pz))
					{
						var areaInfo = GetAreaInfo(ix, pz);
						return areaInfo;
					}
				}
			}
		}	
		return null;
	}

	/// <summary>
	/// Returns MOVE_STAY with target unchanged when the position is off the grid or the chosen side
	/// has no safe cell. Only one side is searched.
	/// </summary>
	public int SearchSafetyPosition(Vector3 position, out Vector3 target)
	{
		target = position;
		int px, pz;
		if(!GetAreaPosition(position, out px, out pz))
			return MOVE_STAY;
		int leftLevel, rightLevel;
		// The window is four columns on each side and six rows behind.
		if(CalcThreatLevel(position, 4, 6, out leftLevel, out rightLevel))
		{
			// Ties go left; when there is no threat at all, the else branch picks a side at
			// random.
			if(leftLevel > rightLevel)
			{
				//移動方向右
				var areaInfo = SearchSafetySideArea(px, pz, 3);
				if(null != areaInfo) 
				{
					target = areaInfo.position;
					return MOVE_RIGHT;
				}
			}else{
				//移動方向左
				var areaInfo = SearchSafetySideArea(px, pz, -3);
				if(null != areaInfo) 
				{
					target = areaInfo.position;
					return MOVE_LEFT;	
				}
			}
		}else{
			if(LanbeTix.RandomUtil.RandomBool())
			{
				//移動方向右
				var rightArea = SearchSafetySideArea(px, pz, 3);
				if(null != rightArea) 
				{
					target = rightArea.position;
					return MOVE_RIGHT;
				}
			}else{
				//移動方向左
				var leftArea = SearchSafetySideArea(px, pz, -3);
				if(null != leftArea) 
				{	
					target = leftArea.position;
					return MOVE_LEFT;
				}
			}
		}
		return MOVE_STAY;
	}

	public override string ToString()
	{
		// Debug dump, printed from the highest z row down.
		var desc = "OutOfRange = Bullet["+mBulletOutOfRangeCount+"] Enemy["+mEnemyOutOfRangeCount+"]\n";
		for(var iz = DEPTH-1; iz >= 0; --iz)
		{
			desc += iz.ToString("D2") + " | ";

			for(var ix = 0; ix < WIDTH; ++ix)
			{
				var info = GetAreaInfo(ix, iz);

				//プレイヤー位置なら強調する
				var isPlayer = false;
				// Marks the cell when a living player's position lies in [position, position +
				// AREA_SIZE) on both x and z.
				ShPlayerController.Instance.ForEachLivingPlayer((p) => {
					if(p.currentPosition.x < info.position.x) return;
					if(p.currentPosition.x >= info.position.x + AREA_SIZE) return;
					if(p.currentPosition.z < info.position.z) return;
					if(p.currentPosition.z >= info.position.z +  AREA_SIZE) return;
					isPlayer = true;
				});

				if(info.IsSafety())
				{
					if(isPlayer)
					{
						desc += "++ ";
					}else{
						desc += "-- ";
					}
				}else if(0 < info.coninuous){
					// A count of 1 gives 'A', and 2 gives 'B'.
					var continCode = (int)('A' + info.coninuous -1);
					desc = desc + (char)continCode + "! ";
				}else{
					//危険区域は弾ナンバー＋敵ナンバーで表記
					desc = desc + info.bullet.ToString("x") + info.enemy.ToString("x")+ " ";
				}	
			}
			// The row label is the cell-centre z, so row 0 shows -6.
			desc = desc + " | z=" + (START_Z + (float)iz * AREA_SIZE) + "\n";
		}
		return desc;
	}

}

}
