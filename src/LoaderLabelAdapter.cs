/*
 * Copies each loading text raised by the assigned ConditionLoader into a UI label, and exposes the
 * most recently awakened instance through the static Instance.
 */
using UnityEngine;

public class LoaderLabelAdapter : MonoBehaviour {
	public static LoaderLabelAdapter _instance;

	public static LoaderLabelAdapter Instance {get { return _instance; } }

	[SerializeField]
	ConditionLoader loader;
	[SerializeField]
	UILabel label;

	void Awake()
	{
		_instance = this;
	}

	void Start () {
	
	}
	
	void Update () 
	{
	}
	
	void OnEnable()
	{
		// With no loader assigned, nothing subscribes and the label keeps its text.
		if(loader!=null)
		{
			loader.OnUpdatedLoadingText += OnUpdateText;
		}
	}
	
	void OnDisable()
	{
		if(loader!=null)
		{
			loader.OnUpdatedLoadingText -= OnUpdateText;
		}
	}
	
	void OnDestroy()
	{
		if(loader!=null)
		{
			loader.OnUpdatedLoadingText -= OnUpdateText;
		}
	}

	public void OnUpdateText(string text)
	{
		label.text = text;
	}
}
