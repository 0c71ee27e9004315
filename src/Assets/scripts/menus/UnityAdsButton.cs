/*
 * Start waits in half-second steps until Unity Ads is initialized and an ad is ready;
 * MostrarAnuncio shows an ad and does not consult that wait.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class UnityAdsButton : MonoBehaviour {

	// Use this for initialization
	IEnumerator Start () {
        while (!Advertisement.isInitialized || !Advertisement.IsReady())
        {
            yield return new WaitForSeconds(0.5f);
        }
	}

    public void MostrarAnuncio()
    {
        Advertisement.Show();
         
    }
}
