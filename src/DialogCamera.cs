using UnityEngine;

/// <summary>
/// The camera the dialogs are shown under; it holds a prefab for each kind of dialog.
/// </summary>
public class DialogCamera : MonoBehaviour
{
	private static DialogCamera m_Instance = null;
	public Transform centerPosition;
	public GameObject[] dialogPrefabs;

	public static DialogCamera Instance
	{
		get { return m_Instance; }
	}

	void Awake()
	{
		m_Instance = this;
	}

	/// <summary>
	/// Instantiates the dialog prefab that holds a T under centerPosition; null where none does.
	/// </summary>
	public T CreateDailog<T>() where T : Component
	{
		foreach(GameObject prefab in dialogPrefabs)
		{
			if(prefab.GetComponent<T>() != null)
			{
				GameObject dialog = (GameObject)Instantiate(prefab);
				dialog.transform.parent = centerPosition;
				dialog.transform.localPosition = Vector3.zero;
				return dialog.GetComponent<T>();
			}
		}
		return null;
	}
}
