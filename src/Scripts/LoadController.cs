/*
 * Shows this scene for five seconds using a coroutine, then replaces it by loading the scene named
 * StartScene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadController : MonoBehaviour {

	// Use this for initialization
	void Start () {
		StartCoroutine(NextScene(5.0f)); 
	}

	IEnumerator NextScene(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		SceneManager.LoadScene("StartScene");
	}
	
}
