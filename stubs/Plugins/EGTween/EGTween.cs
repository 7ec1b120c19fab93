// Stand-in for EGTween (the iTween-style tween helper of the block-puzzle kit): MoveTo/MoveFrom move a game object's
// x/y (world or local, "isLocal") linearly over "time" seconds after "delay", driven by a coroutine in the frame loop.
using System;
using System.Collections;
using UnityEngine;

namespace BlockPuzzleGame
{
	public class EGTween : MonoBehaviour
	{
		public enum EaseType { linear }

		public static Hashtable Hash(params object[] args)
		{
			Hashtable table = new Hashtable(StringComparer.OrdinalIgnoreCase);
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				table[args[i]] = args[i + 1];
			}
			return table;
		}

		public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, false); }
		public static void MoveFrom(GameObject target, Hashtable args) { Launch(target, args, true); }

		public static void Stop(GameObject target)
		{
			foreach (EGTween tween in target.GetComponents<EGTween>())
			{
				tween.StopAllCoroutines();
				Destroy(tween);
			}
		}

		private static float Number(Hashtable args, string key, float fallback)
		{
			return args.ContainsKey(key) ? Convert.ToSingle(args[key]) : fallback;
		}

		private static void Launch(GameObject target, Hashtable args, bool from)
		{
			bool isLocal = args.ContainsKey("isLocal") && (bool)args["isLocal"];
			Vector3 current = isLocal ? target.transform.localPosition : target.transform.position;
			// Only "x" and "y" are read and the motion is always linear, whereas iTween-style
			// tweens also honour "z", the "easetype" key and completion callbacks such as
			// "oncomplete".
			Vector3 other = new Vector3(Number(args, "x", current.x), Number(args, "y", current.y), current.z);
			EGTween tween = target.AddComponent<EGTween>();
			tween.StartCoroutine(tween.Run(isLocal, from ? other : current, from ? current : other, Number(args, "delay", 0f), Number(args, "time", 1f), from));
		}

		private IEnumerator Run(bool isLocal, Vector3 start, Vector3 end, float delay, float duration, bool jumpToStart)
		{
			if (jumpToStart)
			{
				Place(isLocal, start);
			}
			if (delay > 0f)
			{
				yield return new WaitForSeconds(delay);
			}
			start = isLocal ? transform.localPosition : transform.position;
			for (float elapsed = 0f; elapsed < duration; elapsed += Time.deltaTime)
			{
				Place(isLocal, Vector3.Lerp(start, end, elapsed / duration));
				yield return null;
			}
			Place(isLocal, end);
			Destroy(this);
		}

		private void Place(bool isLocal, Vector3 position)
		{
			if (isLocal)
			{
				transform.localPosition = position;
			}
			else
			{
				transform.position = position;
			}
		}
	}
}
