/*
 * Static helpers with no shared state: random directions and positions built on
 * UnityEngine.Random, distance and vector math, recursive name searches over a GameObject's child
 * transforms, component lookup, re-parenting that keeps local transform values, and bit packing
 * between one ulong and two ints. The public multi-result name searches check their arguments and
 * then pass the work to a private recursive walker, which fills one list passed by ref.
 * ConvertUlongToInt and ConvertIntToUlong undo each other.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Vallara;

namespace GameSystem
{
	public static class GameUtility
	{
		/// <summary>
		/// 2D方向が適応されたランダムベクトルを取得する
		/// </summary>
		/// <returns>2D方向が適応されたランダムベクトル</returns>
		public static Vector3 GetRandomDirectionXY()
		{
			// Rotates Vector3.right about the Z axis by an angle from 0 to 360 degrees, which
			// gives a unit vector in the XY plane.
			return GetRandomDirectionXY(Vector3.right, 0, 360);
		}

		/// <summary>
		/// 2D方向が適応され、角度の制限を受けたランダムベクトルを取得する
		/// </summary>
		/// <param name="i_direction">基本ベクトル</param>
		/// <param name="i_angleMin">最小角度</param>
		/// <param name="i_angleMax">最大角度</param>
		/// <returns></returns>
		public static Vector3 GetRandomDirectionXY(Vector3 i_direction, float i_angleMin, float i_angleMax)
		{
			var randAngle = UnityEngine.Random.Range(i_angleMin, i_angleMax);
			// The angle is in degrees around Z, and the result keeps the length of i_direction.
			// For example, (2, 0, 0) rotated by 90 gives (0, 2, 0).
			return Quaternion.AngleAxis(randAngle, Vector3.forward) * i_direction;
		}

		/// <summary>
		/// 指定した範囲の中のランダムな Vector2 を作成する
		/// </summary>
		/// <param name="i_min">最小値</param>
		/// <param name="i_max">最大値</param>
		/// <returns>指定した範囲の中のランダムな Vector2</returns>
		public static Vector2 GetRandomVector2(Vector2 i_min, Vector2 i_max)
		{
			var vec = Vector2.zero;

			// Each axis is drawn on its own with both ends inclusive, so the result lies in the
			// axis-aligned box between i_min and i_max.
			vec.x = UnityEngine.Random.Range(i_min.x, i_max.x);
			vec.y = UnityEngine.Random.Range(i_min.y, i_max.y);

			return vec;
		}

		/// <summary>
		/// 指定した中心から範囲の中のランダムな Vector2 を作成する
		/// </summary>
		/// <param name="i_center">中心</param>
		/// <param name="i_radius">半径</param>
		/// <returns>指定した範囲の中のランダムな Vector2</returns>
		public static Vector2 GetRandomPositionInCircle(Vector2 i_center, float i_radius)
		{
			return GetRandomPositionInCircle(i_center, 0, i_radius);
		}

		/// <summary>
		/// 指定した中心から範囲の中のランダムな Vector2 を作成する
		/// </summary>
		/// <param name="i_center">中心</param>
		/// <param name="i_radiusMin">最小半径</param>
		/// <param name="i_radiusMax">最大半径</param>
		/// <returns>指定した範囲の中のランダムな Vector2</returns>
		public static Vector2 GetRandomPositionInCircle(Vector2 i_center, float i_radiusMin, float i_radiusMax)
		{
			// The radius is drawn evenly by length rather than by area. Points therefore land more
			// often near the inner radius than an even spread over the ring would place them.
			var radius = UnityEngine.Random.Range(i_radiusMin, i_radiusMax);
			var angle = UnityEngine.Random.Range(0, 2.0f * Mathf.PI);		// 0度から360度でランダムで設定

			// Converts polar to Cartesian form. For example, radius 2 and angle π/2 give (0, 2)
			// before the centre offset is added.
			Vector2 randomPos = new Vector2((radius * Mathf.Cos(angle)), (radius * Mathf.Sin(angle)));

			return randomPos + i_center;
		}

		/// <summary>
		/// 2点間の位置が引数の範囲内にあるかどうかを返す
		/// </summary>
		/// <param name="i_pointA">位置1</param>
		/// <param name="i_pointB">位置2</param>
		/// <param name="i_length">2点の距離</param>
		/// <returns></returns>
		public static bool IsHitOfCircle(Vector2 i_pointA, Vector2 i_pointB, float i_length)
		{
			var vec = i_pointA - i_pointB;
			// Comparing squared values avoids a square root. The test is strict, so (0,0) and
			// (3,4) with length 5 give 25 < 25, which is false and not a hit.
			return vec.sqrMagnitude < i_length * i_length;
		}

		/// <summary>
		/// GameObjectの中から指定した名前を持つGameObjectを探す
		/// 子GameObjectも含める
		/// </summary>
		/// <param name="i_parent">検索対象</param>
		/// <param name="i_name">検索名</param>
		/// <returns>見つかったGameObject</returns>
		public static GameObject FindGameObjectFromNameInChildren(GameObject i_parent, string i_name)
		{
			// The parent object itself is never matched; only its descendants are searched.
			if ((null == i_parent)
			|| (true == string.IsNullOrEmpty(i_name)))
			{
				return null;
			}

			// Direct children are checked first, so a child with the name wins over any deeper
			// match.
			foreach (Transform trans in i_parent.transform)
			{
				if (i_name == trans.gameObject.name)
				{
					return trans.gameObject;
				}
			}

			// Each child's subtree is then searched in turn. Below the first level, a match deep
			// under an earlier child is returned before a shallower match under a later child.
			foreach (Transform trans in i_parent.transform)
			{
				GameObject obj = FindGameObjectFromNameInChildren(trans.gameObject, i_name);
				if (null != obj)
				{
					return obj;
				}
			}

			return null;
		}

		/// <summary>
		/// GameObjectの中から指定した名前を持つGameObject配列を取得する
		/// 子GameObjectも含める
		/// </summary>
		/// <param name="i_parent">検索対象</param>
		/// <param name="i_name">検索名</param>
		/// <returns>見つかったGameObject配列</returns>
		public static GameObject[] FindGameObjectsFromNameInChildren(GameObject i_parent, string i_name)
		{
			if ((null == i_parent)
			|| (true == string.IsNullOrEmpty(i_name)))
			{
				// Invalid arguments return null, while a valid search that finds nothing returns
				// an empty array.
				return null;
			}

			List< GameObject > resultList = new List<GameObject>();
			FindGameObjectsFromNameInChildren(i_parent, i_name, false, ref resultList);

			return resultList.ToArray();
		}

		/// <summary>
		/// GameObjectの中から指定した名前を持つGameObject配列を取得する
		/// 子GameObjectも含める
		/// </summary>
		/// <param name="i_parent">検索対象</param>
		/// <param name="i_name">検索名</param>
		/// <returns>見つかったGameObject配列</returns>
		public static GameObject[] FindGameObjectsFromNamePrefixInChildren(GameObject i_parent, string i_name)
		{
			if ((null == i_parent)
			|| (true == string.IsNullOrEmpty(i_name)))
			{
				return null;
			}

			List< GameObject > resultList = new List<GameObject>();
			FindGameObjectsFromNameInChildren(i_parent, i_name,  true, ref resultList);

			return resultList.ToArray();
		}

		/// <summary>
		/// GameObjectからコンポーネントを検索する
		/// コンポーネントが見つからなかったら子GameObjectも探す
		/// </summary>
		/// <typeparam name="TComponent"></typeparam>
		/// <param name="i_obj">検索対象GameObject</param>
		/// <returns>見つかったComponent</returns>
		public static TComponent FindComponent< TComponent >(GameObject i_obj)
			where TComponent : Component
		{
			if (null == i_obj)
			{
				return null;
			}

			TComponent component = i_obj.GetComponent< TComponent >();
			if (null == component)
			{
				// GetComponentInChildren also checks i_obj itself and, by Unity's default, only
				// active children. It returns null if nothing matches.
				component = i_obj.GetComponentInChildren< TComponent >();
			}

			return component;
		}

		/// <summary>
		/// GameObjectからコンポーネントを検索する
		/// コンポーネントが見つからなかったら追加する
		/// </summary>
		/// <typeparam name="TComponent"></typeparam>
		/// <param name="i_obj">検索対象GameObject</param>
		/// <returns>見つかったComponent</returns>
		public static TComponent AddComponentIfNotFound< TComponent >(GameObject i_obj)
			where TComponent : Component
		{
			if (null == i_obj)
			{
				return null;
			}

			TComponent component = i_obj.GetComponent< TComponent >();
			if (null == component)
			{
				// The component is added only when it is missing, so repeated calls never stack
				// duplicates.
				component = i_obj.AddComponent< TComponent >();
			}

			return component;
		}

		/// <summary>
		/// 子GameObjectを親GameObjectに追加する
		/// 子GameObjectの位置、大きさははそのままに、親子関係を構築する
		/// </summary>
		/// <param name="io_child"></param>
		/// <param name="i_parent"></param>
		public static void AttachParentGameObject(ref GameObject io_child, GameObject i_parent)
		{
			// 引数の関数を呼び出す
			AttachParentGameObject(io_child, i_parent);
		}

		/// <summary>
		/// 子GameObjectを親GameObjectに追加する
		/// 子GameObjectの位置、大きさははそのままに、親子関係を構築する
		/// </summary>
		/// <param name="i_child"></param>
		/// <param name="i_parent"></param>
		public static void AttachParentGameObject(GameObject io_child, GameObject i_parent)
		{
			if ((null == io_child)
			||  (null == i_parent))
			{
				return;
			}

			var position	= io_child.transform.localPosition;
			var scale		= io_child.transform.localScale;
			var rotation	= io_child.transform.localRotation;

			// Setting transform.parent keeps the world position, which changes the local values.
			// Writing back the saved local position, scale and rotation makes the child keep its
			// old local offsets under the new parent.
			io_child.transform.parent = i_parent.transform;
			io_child.transform.localPosition = position;
			io_child.transform.localScale    = scale;
			io_child.transform.localRotation = rotation;
		}

		/// <summary>
		/// 文字リストをUnicodeに変換したものを取得する
		/// </summary>
		/// <param name="i_str"></param>
		/// <returns>Unicodeに変換した文字列</returns>
		public static int[] ConvertStringToUnicode(string i_str)
		{
			Vallara.VallaraDebug.Assert(!string.IsNullOrEmpty(i_str),
				"Not set i_str!");

			// UTF-16エンコーディングを用意（UnicodeエンコーディングはUTF-16）
			Encoding enc = Encoding.GetEncoding("utf-16");

			// テキストをUTF-16でエンコードしたバイト配列を取得
			byte[] textBytes = enc.GetBytes(i_str);

			// GetBytes writes no byte-order mark and uses two little-endian bytes per char, so
			// entry i reads bytes 2i and 2i+1. On a little-endian machine, "A" gives 0x41 0x00 and
			// the value 65. A character outside the basic plane takes two entries, one for each
			// surrogate.
			int[] unicodeTable = new int[i_str.Length];

			for (int i = 0; i < i_str.Length; ++i)
			{
				// バイト配列を2バイトずつ配列に格納していく
				unicodeTable[i] = BitConverter.ToUInt16(textBytes, i*2);
			}

			return unicodeTable;
		}

		/// <summary>
		/// GameObjectリストを、左上から右下の順にソートする
		/// </summary>
		/// <param name="io_list">GameObjectリスト</param>
		public static void SortGameObjectPositionInRightDownFromLeftUp(ref List< GameObject > io_list)
		{
			if (null == io_list || 0 == io_list.Count)
			{
				return;
			}
			// 親がUIRootのGameObjectはいない
			io_list.Sort((lhs, rhs) => {
				// Each position is the local position plus the parent's local offset, so every
				// element must have a parent transform.
				Vector3 lhsPos = lhs.transform.localPosition + lhs.transform.parent.localPosition;
				Vector3 rhsPos = rhs.transform.localPosition + rhs.transform.parent.localPosition;

				// Y values within 0.01 of each other count as the same row and are ordered by X,
				// ascending. Otherwise the larger Y comes first. For example, (5, 100) and (1,
				// 100.005) sort as the X 1 item then the X 5 item, and any item at Y 100 precedes
				// one at Y 50.
				if (Mathf.Abs(lhsPos.y-rhsPos.y) < 0.01f)
				{
					return lhsPos.x.CompareTo(rhsPos.x);
				}
				else
				{
					return rhsPos.y.CompareTo(lhsPos.y);
				}
			});
		}

		/// <summary>
		/// ulongをintの上位ビットと下位ビットに変換する
		/// </summary>
		/// <param name="i_ulong"></param>
		/// <param name="o_top">上位ビット</param>
		/// <param name="o_bottom">下位ビット</param>
		public static void ConvertUlongToInt(ulong i_ulong, out int o_top, out int o_bottom)
		{
			// For example, 0x0000000100000002 gives top 1 and bottom 2, and a half equal to
			// 0xFFFFFFFF becomes -1 after the cast.
			var top    = i_ulong >> 32;
			var bottom = i_ulong  & 0xffffffff;

			o_top    = (int)top;
			o_bottom = (int)bottom;
		}

		/// <summary>
		/// intの上位ビットと下位ビットをulongに変換する
		/// </summary>
		/// <param name="i_top">上位ビット</param>
		/// <param name="i_bottom">下位ビット</param>
		/// <returns>変換後のulong値</returns>
		public static ulong ConvertIntToUlong(int i_top, int i_bottom)
		{
			// Casting a negative int to ulong sign-extends it, so the mask is needed. -1 becomes
			// 0xFFFFFFFFFFFFFFFF, and masking leaves 0xFFFFFFFF, which restores the half that
			// ConvertUlongToInt produced.
			ulong upper	= (ulong)i_top & 0xffffffff;
			upper <<= 32;

			ulong bottom = (ulong)i_bottom & 0xffffffff;

			return upper | bottom;
		}

		/// <summary>
		/// List.Sort()を使用すると、リストをシャッフルしてもSortされている状態と変わらないため
		/// 同じList内での順序が変わらないようにシャッフルする
		/// </summary>
		/// <typeparam name="TClass">任意のクラス</typeparam>
		/// <param name="i_list">List</param>
		/// <returns>新規にListを作り、順序を変えてから返す</returns>
		public static List<TClass> ShuffleList< TClass >(List< TClass > i_list)
		{
			// Works on a copy, so the caller's list keeps its order. A null list throws from the
			// List constructor.
			List< TClass > newShuffleList = new List< TClass >(i_list);

			// This is a Fisher-Yates shuffle from the end. The int overload of Random.Range
			// excludes its max, so count + 1 lets an element stay in place. Lists with zero or one
			// element come back unchanged.
			for (int count = newShuffleList.Count - 1; count > 0; --count)
			{
				int randomIndex = UnityEngine.Random.Range(0, count +1);

				var garbage = newShuffleList[ randomIndex ];
				newShuffleList[ randomIndex ] = newShuffleList[ count ];
				newShuffleList[ count ] = garbage;
			}

			return newShuffleList;
		}

		/// <summary>
		/// 累乗計算
		/// </summary>
		/// <param name="i_num">基になる値</param>
		/// <param name="i_add">基になる値に掛ける値</param>
		/// <param name="i_count">掛ける回数</param>
		/// <returns></returns>
		public static int Exp(int i_num, int i_add, int i_count)
		{
			// Returns i_num times i_add raised to i_count, for example Exp(3, 2, 4) = 48. A count
			// of 0 or less returns i_num unchanged.
			for (int count = 0; count < i_count; ++count)
			{
				i_num *= i_add;
			}

			return i_num;
		}

		/// <summary>
		/// 渡されたenumのサイズを返します。
		/// 不変でないと判断された場合１が返ります。
		/// </summary>
		/// <typeparam name="TEnum"></typeparam>
		/// <returns></returns>
		public static int GetEnumSize< TEnum >()
		{
			var type = typeof(TEnum);
			if(type.IsEnum == false)
			{
				// Types that are not enums report 1, not 0.
				return 1;
			}
			return Enum.GetValues(type).Length;
		}

		/// <summary>
		/// エルミート曲線を算出する
		/// </summary>
		/// <param name="o_pos">結果</param>
		/// <param name="i_posStart">始点</param>
		/// <param name="i_vecStart">始点の方向ベクトル</param>
		/// <param name="i_posEnd">終点</param>
		/// <param name="i_vecEnd">終点の方向ベクトル</param>
		/// <param name="i_timePer">進捗</param>
		public static void ComputeHermite(out Vector2  o_pos,
										  Vector2  i_posStart, 
										  Vector2  i_vecStart, 
										  Vector2  i_posEnd, 
										  Vector2  i_vecEnd, 
										  float i_timePer)
		{
			// This is a cubic Hermite curve in polynomial form, a·t³ + b·t² + vecStart·t +
			// posStart. At t = 0 it gives posStart, and at t = 1 the coefficients sum to posEnd.
			// Values outside 0 to 1 extrapolate beyond the ends.
			float squareTimePer = i_timePer*i_timePer;
			float cubeTimePer   = i_timePer*i_timePer*i_timePer;

			// a = (2)startpos＋(1)startvec−（2)endpos+(1)endvec
			var pos = (2.0f * i_posStart + i_vecStart - 2.0f * i_posEnd + i_vecEnd) * cubeTimePer;

			// b = -(3)startpos-(2)startvec＋(3)endpos-(1)endvec
			pos += (-3.0f * i_posStart - 2.0f * i_vecStart + 3.0f * i_posEnd - i_vecEnd) * squareTimePer;


			pos += i_vecStart*i_timePer + i_posStart;

			o_pos = pos;
		}


		/// <summary>
		/// 指定したGameObjectの子供をすべて削除
		/// </summary>
		/// <param name="i_parent"></param>
		public static void ClearChildGameObject(GameObject i_parent)
		{
			if (null == i_parent) 
			{
				return;
			}

			foreach (Transform child in i_parent.transform)
			{
				// Destroy is deferred to the end of the frame, so the transform can be iterated
				// while its children are destroyed. The children still exist until then.
				UnityEngine.Object.Destroy(child.gameObject);
			}
		}

		/// <summary>
		/// ベクトルの反射ベクトルを返す
		/// </summary>
		/// <param name="i_vector"></param>
		/// <param name="i_normal"></param>
		/// <returns></returns>
		public static Vector3 ReflectionVector(Vector3 i_vector, Vector3 i_normal)
		{
			// Expects a unit normal. For example, (1, -1, 0) against the normal (0, 1, 0) gives
			// (1, 1, 0).
			return i_vector - 2 * Vector3.Dot(i_vector, i_normal) * i_normal;
		}

		/// <summary>
		/// ラジアン計算
		/// </summary>
		/// <param name="i_lhs"></param>
		/// <param name="i_rhs"></param>
		/// <returns></returns>
		public static float GetRadian(Vector3 i_lhs, Vector3 i_rhs)
		{
			float dot   = Vector3.Dot(i_lhs, i_rhs);
			float angle = Mathf.Acos(dot);
			var   sign  = Vector3.Cross(i_lhs, i_rhs);
			// Expects unit vectors so that the dot product is the cosine. A positive cross Z,
			// where rhs is counter-clockwise from lhs, maps the angle to 2π minus it, which gives
			// the clockwise angle in the range 0 to 2π. Lhs (1,0,0) with rhs (0,1,0) gives 3π/2,
			// and with rhs (0,-1,0) gives π/2.
			return (sign.z <= 0 ? angle : (2 * Mathf.PI) - angle);
		}

		#region Private Method.
		/// <summary>
		/// GameObjectの中から指定した名前を持つGameObjectリストを探す
		/// 子GameObjectも含める
		/// </summary>
		/// <param name="i_parent">検索対象</param>
		/// <param name="i_name">検索名</param>
		/// <param name="i_prefix">名前が前方一致ならtrue、それ以外ならfalse</param>
		/// <returns>見つかったGameObjectリスト</returns>
		private static void FindGameObjectsFromNameInChildren(GameObject i_parent, string i_name, bool i_prefix, ref List< GameObject > o_foundList)
		{
			// Returns without adding anything on bad input; otherwise the list passed by ref is
			// filled in place.
			if ((null == i_parent)
			|| (true == string.IsNullOrEmpty(i_name))
			|| (null == o_foundList))
			{
				return;
			}

			// Walks depth-first in pre-order: a matching child is added before its own
			// descendants. The recursion also continues under matches, so nested objects sharing
			// the name are all collected.
			foreach (Transform trans in i_parent.transform)
			{
				// このまま返すと子Objectが見つからないため、結果を返さない
				if (	(true	== i_prefix   && trans.gameObject.name.StartsWith(i_name))
					||	(false	== i_prefix   && i_name == trans.gameObject.name)
				)
				{
					o_foundList.Add(trans.gameObject);
				}

				FindGameObjectsFromNameInChildren(trans.gameObject, i_name, i_prefix, ref o_foundList);
			}
		}
		#endregion	// Private Method.
	}
}
