// Stand-in for the DankoKozar GameObjectUtil helper (a plug-in, not rebuilt): walks the children of
// an object, not the object itself.
using UnityEngine;

namespace DankoKozar.Unity.Utils
{
	public delegate void ChildHandler(GameObject child);

	public static class GameObjectUtil
	{
		public static void IterateChildren(GameObject gameObject, ChildHandler childHandler, bool recursive)
		{
			foreach (Transform child in gameObject.transform.children.ToArray())
			{
				childHandler(child.gameObject);
				if (recursive) IterateChildren(child.gameObject, childHandler, true);
			}
		}
	}
}
