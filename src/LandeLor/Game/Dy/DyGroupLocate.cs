/*
 * Places the members of a group around a player point transform and starts each member's standing
 * or sitting motion. All three layouts read ratingTable, a square table of one character's rating
 * toward another. LocateCircle and LocatePointLine take a seating order from GetOrderList, while
 * LocatePointFree weights its picks by pair totals from GetFriendlyTotal. LocateCircle computes
 * positions on a circle in the point's local space, whereas the two point layouts assign members
 * to the point's child transforms. Each placed player is activated, positioned and then handed to
 * SetLocateMotion, which picks a chair or idle motion from the point name.
 */
using UnityEngine;
using System.Collections.Generic;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// グループを配置する
	/// </summary>
	public class DyGroupLocate
	{
		// CIRCLE
		static float CIRCLE_ANGLE_MIN = 28.0f;		// 絶対に開ける必要がある最小角度
		/// <summary>
		/// Angle used when the two neighbours' combined rating reaches twice CIRCLE_FRIENDLY_NEAR;
		/// at a combined rating of zero the angle is CIRCLE_ANGLE_NORMAL, and values between are
		/// interpolated.
		/// </summary>
		static float CIRCLE_ANGLE_NEAR = 30.0f;		// 仲がよい時の角度
		static float CIRCLE_ANGLE_NORMAL = 45.0f;	// 標準の角度
		static float CIRCLE_ANGLE_FAR = 55.0f;		// 仲がわるい時の角度（rating<0)の時にも割り振る角度（行動しない場合にも）

		/// <summary>
		/// Doubled, this is the combined two-way rating treated as fully friendly: it caps the
		/// interpolation in LocateCircle and LocatePointFree and is the threshold below which
		/// LocatePointLine leaves an empty point between neighbours.
		/// </summary>
		static float CIRCLE_FRIENDLY_NEAR = 1.0f;		// 仲がよいとみなす値
		/// <summary>
		/// Fraction of the vector toward a neighbour, scaled by the rating, added to a member's
		/// look target; a negative rating pushes the look target away from that neighbour.
		/// </summary>
		static float CIRCLE_DIRECTION_RATE = 0.50f;	// 相手の方向を向く時の割合

		/// <summary>
		/// 円状に配置
		/// </summary>
		public static void LocateCircle(DyPlayerManager pm, DyGroupSetting.GroupState group, DyGroupSetting.Parameter[] paramList, float[,] ratingTable, UnityEngine.Transform playerPoint)
		{
			// 配置順序を取得
			int memberLength = group.Member.Count;
			List<int> orderList = GetOrderList(ratingTable, group.Member);

			// 最近傍の人間の間の角度を算出。
			float[] memberAngle = new float[memberLength];	// 開始位置点から、次に開始位置にいる人物の角度
			// memberAngle[i + 1] is the turn from order slot i to slot i + 1; slot 0 is filled
			// afterwards, so the loop stops one short of the last member.
			for(int i = 0; i < memberLength - 1; i++)
			{
				// 最近傍キャラとの友交度を見て、最近傍を調整
				int memberIndex = orderList[i];
				int nextMemberIndex = orderList[i + 1];

				float angle;
				float rating = ratingTable[memberIndex, nextMemberIndex];
				float ratingR = ratingTable[nextMemberIndex, memberIndex];
				// Either side disliking the other is enough to force the widest gap, whatever the
				// other's rating.
				if(rating < 0.0f || ratingR < 0.0f)
				{
					angle = CIRCLE_ANGLE_FAR;
				}
				else
				{
					float tmpRating = rating + ratingR;

					tmpRating = Mathf.Min(tmpRating / (CIRCLE_FRIENDLY_NEAR * 2.0f), 1.0f);

					// calc angle.
					angle = Mathf.Lerp(CIRCLE_ANGLE_NORMAL, CIRCLE_ANGLE_NEAR, tmpRating);

					// 個人距離による補正
					float distance = (paramList[memberIndex].Distance + paramList[nextMemberIndex].Distance) * 0.50f;
					// Stretches the angle away from CIRCLE_ANGLE_MIN by the pair's mean personal
					// distance. Example: ratings 0.5 and 0.5 give 1 / 2 = 0.5 and Lerp(45, 30,
					// 0.5) = 37.5; a mean distance of 1 keeps 37.5, a mean of 2 gives (37.5 - 28)
					// * 2 + 28 = 47, and a mean of 0 collapses to 28.
					angle = ((angle - CIRCLE_ANGLE_MIN) * distance) + CIRCLE_ANGLE_MIN;
				}
				memberAngle[i + 1] = angle;
			}

			// 0点ポジションを補正。
			float angleTotal = 0.0f;
			for(int i = 1;i < memberAngle.Length;i++)
			{
				angleTotal += memberAngle[i];
			}
			// The first rotation is chosen so the arc of members is centred on a 90 degree turn
			// from Vector3.right. Example: three members with gaps 45 and 45 give a total of 90, a
			// first angle of 45, and cumulative angles 45, 90 and 135.
			memberAngle[0] = 90.0f - (angleTotal * 0.50f);

			// 配置座標を作る
			Vector3[] posList = new Vector3[memberLength];
			Vector3[] lookList = new Vector3[memberLength];
			Quaternion rot;
			Vector3 vec = Vector3.right;

			Vector3 offset = new Vector3(0, 0, 0.5f);

			// 角度ベースで位置を算出する
			for(int i = 0;i < memberLength;i++)
			{
				rot = Quaternion.AngleAxis(memberAngle[i], Vector3.up);
				// vec is rotated cumulatively, so each member's direction builds on the previous
				// one; positions lie on a unit circle around offset, and every member initially
				// looks at that centre.
				vec = rot * vec;

				posList[i] = vec + offset;
				lookList[i] = offset;
			}

			// 友好度を反映して、向きを向ける
			for(int i = 0;i < memberLength - 1;i++)
			{
				int memberIndex = orderList[i];
				int nextMemberIndex = orderList[i + 1];

				float tmpRating = ratingTable[memberIndex, nextMemberIndex];
				float tmpRatingR = ratingTable[nextMemberIndex, memberIndex];

				// Positions are indexed by order slot, matching orderList, so neighbours in the
				// order are neighbours on the arc.
				Vector3 diff = posList[i + 1] - posList[i];
				Vector3 diffNext = posList[i] - posList[i + 1];

				lookList[i] += diff * (tmpRating * CIRCLE_DIRECTION_RATE);
				lookList[i + 1] += diffNext * (tmpRatingR * CIRCLE_DIRECTION_RATE);
			}

			// ポジションに反映する
			for(int i = 0;i < memberLength;i++)
			{
				// orderList converts the order slot back to the character index the player manager
				// expects; positions are local to playerPoint and are converted to world space
				// here.
				int playerIndex = orderList[i];
				DyPlayerBase player = pm.GetPlayerScriptBase(playerIndex);
				player.SetActive(true);
				player.Locate(playerPoint.TransformPoint(posList[i]));
				player.LookAt(playerPoint.TransformPoint(lookList[i]));

				// 配置位置によって、アイドリングさせる場所/椅子に座った振りをさせる場所
				SetLocateMotion(player);
			}
		}


		/// <summary>
		/// 座る順番を作成する
		/// ratingTableは相手に対する自分の親密度：
		///   table[1][2]は、1の2に対する親密度
		/// 順に配置できるようにする
		/// 正面を人間でふさがないようにする
		/// </summary>
		static List<int> GetOrderList(float[,] ratingTable, List<int> member)
		{
			int memberLength = member.Count;

			// 全親密度を算出
			float[,] friendlyTotal = new float[ratingTable.GetLength(0), ratingTable.GetLength(0)];
			// Finds the member whose summed pair totals with everyone, the self pair included, is
			// highest; on ties the earlier member wins because the comparison is strict.
			float friendlyTotalMax = float.MinValue;
			int friendlyMaxMemberIndex = 0;
			for(int i = 0; i < memberLength; i++)
			{
				float friendlyTotalAll = 0;
				for(int j = 0; j < memberLength; j++)
				{
					int characterIndex1 = member[i];
					int characterIndex2 = member[j];
					float total = GetFriendlyTotal(ratingTable, characterIndex1, characterIndex2);
					// friendlyTotal is indexed by character index, not by position in member,
					// which is why it is sized from ratingTable.
					friendlyTotal[characterIndex1, characterIndex2] = total;
					friendlyTotalAll += total;
				}
				// 親密度の最もデカイ男とデビューさせます
				if(friendlyTotalAll > friendlyTotalMax)
				{
					friendlyTotalMax = friendlyTotalAll;
					friendlyMaxMemberIndex = i;
				}
			}

			// 親密度が右になる男
			List<int> restList = new List<int>(memberLength);
			// restList is the growing order, seeded with that member; resultList holds everyone
			// still to be placed.
			restList.Add(member[friendlyMaxMemberIndex]);

			List<int> resultList = new List<int>(memberLength - 1);
			for(int i = 0;i < memberLength;i++)
			{
				if(friendlyMaxMemberIndex != i)
				{
					resultList.Add(member[i]);
				}
			}

			// Passes alternate between extending the front and the back of the order, so the seed
			// tends to end up near the middle. zeroCount counts consecutive passes in which nobody
			// was chosen: from two such passes on, zero-total candidates become eligible, and on
			// the fourth the next member is picked uniformly at random.
			bool isReverse = false;
			int zeroCount = 0;
			while(resultList.Count > 0)
			{
				int target;
				if(isReverse == false)
				{
					target = restList[0];
				}
				else
				{
					target = restList[restList.Count - 1];
				}

				int nextIndex = SelectNext(target, resultList, friendlyTotal, zeroCount >= 2);
				if(nextIndex < 0)
				{
					if((zeroCount += 1) >= 4)
					{
						nextIndex = resultList[Random.Range(0, resultList.Count)];
						zeroCount = 0;
					}
				}

				if(nextIndex >= 0)
				{
					// nextIndex is a character index, so Remove deletes by value.
					resultList.Remove(nextIndex);
					if(isReverse == false)
					{
						restList.Insert(0, nextIndex);
					}
					else
					{
						restList.Add(nextIndex);
					}

					// 誰かが決定したので、ゼロ判定はまたやり直し
					zeroCount = 0;
				}

				// The side flips even when nobody was chosen, so the other end gets a try on the
				// next pass.
				isReverse = !isReverse;
			}

			return restList;
		}

		/// <summary>
		/// 全親密度を取得する
		/// </summary>
		static float GetFriendlyTotal(float[,] ratingTable, int charaA, int charaB)
		{
			float total;
			// A negative rating in either direction makes the pair total -1, so one-sided dislike
			// outweighs any positive rating; otherwise the two directions are summed, e.g. 0.4 and
			// 0.8 give 1.2.
			if(ratingTable[charaA, charaB] < 0 || ratingTable[charaB, charaA] < 0)
			{
				total = -1;
			}
			else
			{
				total = ratingTable[charaA, charaB] + ratingTable[charaB, charaA];
			}
			return total;
		}

		/// <summary>
		/// 次に配置されるキャラを抽出する
		/// </summary>
		static int SelectNext(int target, List<int> restList, float[,] totalTable, bool isZeroUse)
		{
			float [] patternRate = new float[restList.Count];
			float pattern = 0.0f;
			for(int i = 0;i < restList.Count;i++)
			{
				int index = restList[i];
				// Positive totals against target become weights equal to their value, zero totals
				// get weight 0.1 only when isZeroUse is set, and negative totals keep weight 0.
				float rate = totalTable[index, target];
				if(rate > 0.0f)
				{
					patternRate[i] = rate;
					pattern += patternRate[i];
				}
				else if(isZeroUse == true && rate >= 0.0f)
				{
					// 正解なので、緩やかに選択肢に入る。
					patternRate[i] = 0.1f;
					pattern += patternRate[i];
				}
			}

			// -1 means no candidate had any weight, which GetOrderList counts as a pass with
			// nobody chosen.
			if(pattern > 0.00f)
			{
				int list = DyUtility.SelectRandomTable(patternRate);
				return restList[list];
			}
			return -1;
		}

		/// <summary>
		/// 一本線に配置する処理
		/// </summary>
		public static void LocatePointLine(DyPlayerManager pm, DyGroupSetting.GroupState group, DyGroupSetting.Parameter[] paramList, float[,] ratingTable, UnityEngine.Transform playerPoint)
		{
			// 配置順序を取得
			int memberLength = group.Member.Count;
			List<int> orderList = GetOrderList(ratingTable, group.Member);

			int pointCount = playerPoint.childCount;

			// 先頭はなしです
			// 左右は余裕持たせる
			List<int> insertList = new List<int>(memberLength * 2);
			for(int i = 0;i < orderList.Count - 1;i++)
			{
				int index = orderList[i];
				insertList.Add(index);

				int nextIndex = orderList[i + 1];
				float total = GetFriendlyTotal(ratingTable, index, nextIndex);
				// A pair whose combined total is below 2, including any disliking pair at -1, gets
				// a -1 marker that reserves one empty point between them.
				if(total < CIRCLE_FRIENDLY_NEAR * 2.0f)
				{
					insertList.Add(-1);
				}
			}
			insertList.Add(orderList[orderList.Count - 1]);

			// 開始ポイントを先頭に、乱数を取る
			int startIndex = Random.Range(0, pointCount - insertList.Count + 1);
			for(int i = 0;i < insertList.Count;i++)
			{
				int playerIndex = insertList[i];
				// A marker still consumes a point index through startIndex + i, leaving that child
				// empty.
				if(playerIndex < 0)
				{
					continue;
				}

				Transform t = playerPoint.GetChild(startIndex + i);
				DyPlayerBase player = pm.GetPlayerScriptBase(playerIndex);
				player.SetActive(true);
				player.Locate(t);

				// 配置位置によって、アイドリングさせる場所/椅子に座った振りをさせる場所
				SetLocateMotion(player, t.name);
			}
		}

		/// <summary>
		/// 自由に配置
		/// 配置バラバラにする。振り当てはイイとこ取りで。
		/// </summary>
		public static void LocatePointFree(DyPlayerManager pm, DyGroupSetting.GroupState group, DyGroupSetting.Parameter[] paramList, float[,] ratingTable, UnityEngine.Transform playerPoint)
		{
			// 配置ポイントの間の距離を、ポイント間で算出する
			float[,] length = new float[playerPoint.childCount, playerPoint.childCount];
			float total = 0;
			float lengthMin = float.MaxValue;
			float lengthMax = float.MinValue;
			int lengthCount = 0;
			// Distances between every pair of child points are computed once and mirrored; total
			// becomes their average, alongside the shortest and longest.
			for(int i = 0;i < playerPoint.childCount;i++)
			{
				Transform p = playerPoint.GetChild(i);
				for(int j = 0;j < playerPoint.childCount;j++)
				{
					if(i <= j)
					{
						continue;
					}

					Transform t = playerPoint.GetChild(j);
					float l = Vector3.Distance(p.position, t.position);
					length[i, j] = l;
					length[j, i] = l;
					total += l;

					lengthMin = Mathf.Min(lengthMin, l);
					lengthMax = Mathf.Max(lengthMax, l);
					lengthCount++;
				}
			}
			total /= lengthCount;

			// 選ばれるテーブルは全親密度
			int memberCount = group.Member.Count;
			float [] rateList = new float[memberCount];
			// Each member's weight for the first pick is the sum of its pair totals with the whole
			// group.
			for(int i = 0;i < memberCount;i++)
			{
				float rate = 0.0f;
				for(int j = 0;j < memberCount;j++)
				{
					float r = GetFriendlyTotal(ratingTable, group.Member[i], group.Member[j]);
					rate += r;
				}
				rateList[i] = rate;
			}

			// 最初に配置する人間を選ぶ
			int index = DyUtility.SelectRandomTable(rateList);
			// Falls back to a uniform pick when SelectRandomTable returns a negative value.
			if(index < 0)
			{
				index = Random.Range(0, memberCount);
			}

			int[] indexList = new int[playerPoint.childCount];
			for(int i = 0;i < indexList.Length;i++)
			{
				indexList[i] = -1;
			}
			// indexList maps a child point index to a position in group.Member, with -1 meaning
			// empty; the first pick always takes point 0.
			indexList[0] = index;	//最初のだけは、選ばれた男

			// 選ばれない場合には、この男が自動で
			for(int i = 0;i < memberCount;i++)
			{
				// After the first pick, every other member gets weight 1 and the chosen one gets
				// 0, so later members are drawn with equal weight, and each pick zeroes its own
				// entry.
				if(index == i)
				{
					rateList[i] = 0;
				}
				else
				{
					rateList[i] = 1.0f;
				}
			}

			// 距離評価テーブル。なるべく距離が近いやつを抽出する
			// 親密度が最大＝0点配置と想定
			float offsetTotal = (total + lengthMax) * 0.50f;

			// 配置判定条件テーブルを作る
			float[,] posDistance = new float[memberCount, memberCount];
			for(int i = 0;i < memberCount;i++)
			{
				for(int j = 0;j < memberCount;j++)
				{
					if(i >= j)
					{
						continue;
					}

					// 配置位置は、親密度があり、最大の場合以外は、遠ざけるようにする
					float rating = GetFriendlyTotal(ratingTable, group.Member[i], group.Member[j]);
					float tmp;
					// posDistance holds the desired distance for each member pair, with
					// offsetTotal halfway between the average and the longest point distance.
					// Example: an average of 4 and a longest of 6 give offsetTotal 5; with a
					// shortest of 1, a pair total of 1 gives Lerp(5, 1, 0.5) = 3, times a mean
					// personal distance of 1 = 3. A disliking pair wants the longest distance.
					if(rating < 0)
					{
						tmp = lengthMax;
					}
					else
					{
						float tmpRating = Mathf.Min(rating / (CIRCLE_FRIENDLY_NEAR * 2.0f), 1.0f);

						tmp = Mathf.Lerp(offsetTotal, lengthMin, tmpRating);

						// 個人距離による補正
						float distance = (paramList[group.Member[i]].Distance + paramList[group.Member[j]].Distance) * 0.50f;
						tmp = tmp * distance;
					}
					posDistance[i, j] = tmp;
					posDistance[j, i] = tmp;
				}
			}

			// 次に配置する人間、配置する位置を検索して、最小になるポイントから
			for(int i = 0;i < memberCount - 1;i++)
			{
				// まず次に配置する位置を確定したい
				index = DyUtility.SelectRandomTable(rateList);
				rateList[index] = 0;

				float min = float.MaxValue;
				int pointIndex = 0;
				// Point 0 is skipped because the first pick already holds it.
				for(int j = 1;j < playerPoint.childCount;j++)
				{
					if(indexList[j] >= 0)
					{
						continue;
					}

					float tmp = 0.0f;
					for(int k = 0;k < playerPoint.childCount;k++)
					{
						int i1 = indexList[k];
						if(i1 < 0)
						{
							continue;
						}

						float pLength = length[j, k];
						float pTotal = posDistance[index, i1];

						// The cost of a free point is the sum of mismatches between its actual
						// distance to each occupied point and the desired distance to that
						// occupant; mismatches for pairs wanted farther apart than offsetTotal are
						// squared.
						float pos = Mathf.Abs(pLength - pTotal);
						if(pTotal > offsetTotal)
						{
							// 値を大きくして、遠ざける
							pos *= pos;
						}
						tmp += pos;
					}

					// 最小の配置位置を記憶
					if(min > tmp)
					{
						min = tmp;
						pointIndex = j;
					}
				}

				// The lowest-cost free point wins, and ties keep the earlier point.
				indexList[pointIndex] = index;
			}

			// 配置してきます
			for(int i = 0;i < playerPoint.childCount;i++)
			{
				if(indexList[i] < 0)
				{
					continue;
				}
				// indexList holds member positions, so group.Member turns them into character
				// indices.
				int characterIndex = group.Member[indexList[i]];
				UnityEngine.Transform t = playerPoint.GetChild(i);
				DyPlayerBase player = pm.GetPlayerScriptBase(characterIndex);
				player.SetActive(true);
				player.Locate(t);

				// 配置位置によって、アイドリングさせる場所/椅子に座った振りをさせる場所
				SetLocateMotion(player, t.name);
			}
		}

		/// <summary>
		/// 単体での配置
		/// </summary>
		public static void LocateSingle(DyPlayerManager pm, DyGroupSetting.GroupState group, UnityEngine.Transform playerPoint)
		{
		}

		/// <summary>
		/// 配置位置によって、アイドリングさせる場所/椅子に座った振りをさせる場所を分ける
		/// </summary>
		public static void SetLocateMotion(DyPlayerBase player, string locateName = "")
		{
			// Points whose name contains _chair get the seated motion; LocateCircle passes no
			// name, so its members always get the idle branch.
			if(locateName.Contains("_chair") == true)
			{
				// 椅子
				SetLocateMotion(player, true);
			}
			else
			{
				// 椅子じゃない
				SetLocateMotion(player, false);
			}
		}

		/// <summary>
		/// 配置位置によって、アイドリングさせる場所/椅子に座った振りをさせる場所を分ける
		/// </summary>
		public static void SetLocateMotion(DyPlayerBase player, bool isChair)
		{
			var database = Database.Instance.school;
			if(isChair == true)
			{
				// ひたすら座ります
				string motionName = database.GetDefaultChairMotionName(player.CharacterID);
				player.SetMotion(motionName, 0f, true, 0f);
			}
			else
			{
				// Previous idle variations are cleared before the character's default idle and
				// idle_00_Loop are registered and the variation is started.
				player.ClearIdleVariationMotionName();

				string motionName = database.GetDefaultIdleMotionName(player.CharacterID);
				player.RegisterIdleVariationMotionName(motionName);
				player.RegisterIdleVariationMotionName("idle_00_Loop");
				player.StartIdleVariation(0f, 0.1f);
			}
		}
	}
}
