/*
 * Keeps one instance across scene loads: a later copy destroys itself, and the static instance is
 * cleared only when the kept one is destroyed.
 */
using UnityEngine;

public class LocalDatabase : MonoBehaviour
{
	public static LocalDatabase instance;

	public QuestionFactory questionFactory;
	public MultipleChoiceDataPool multipleChoiceDataPool;

	void Awake()
	{
		if (instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}
}
