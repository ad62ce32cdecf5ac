using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// On the Engine's object of a level whose streets come in a sub-level scene: loads one of
/// SubLevels additively (the one Engine.Seed picks, or a random one with no Seed) and, once it is
/// in, has the Engine populate the level.
/// </summary>
public class RandomLevel : MonoBehaviour
{
	public List<string> SubLevels = new List<string>();

	public AsyncOperation LoadSubLevel()
	{
		int seed = GetComponent<Engine>().Seed;
		int index = seed != 0 ? Mathf.Abs(seed) % SubLevels.Count : Random.Range(0, SubLevels.Count);
		AsyncOperation operation = SceneManager.LoadSceneAsync(SubLevels[index], LoadSceneMode.Additive);
		StartCoroutine(GenerateWhenLoaded(operation));
		return operation;
	}

	IEnumerator GenerateWhenLoaded(AsyncOperation operation)
	{
		while (!operation.isDone)
			yield return null;
		GetComponent<Engine>().GenerateLevel();
	}
}
