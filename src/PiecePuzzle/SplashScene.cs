/*
 * Splash screen that fits the camera to a 1080x1920 reference size, then loads MainScene in the
 * background and holds its activation until at least _baseWaitTime has passed since loading began,
 * so a fast load still shows the splash for that long.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using RenneVio.Util;

namespace PiecePuzzle
{
    public class SplashScene : MonoBehaviour
    {
        [SerializeField] float _baseWaitTime;
        float _sceneLoadTime;

        private void Awake()
        {
            Camera.main.orthographicSize = DeviceUtil.GetOrthgraphicSize(new Vector2(1080, 1920));
        }

        private void Start()
        {
            StartCoroutine(SplashRoutine());
        }

        IEnumerator SplashRoutine()
        {
            yield return null;
            _sceneLoadTime = 0;

            AsyncOperation asyncOp = SceneManager.LoadSceneAsync("MainScene");
            asyncOp.allowSceneActivation = false;

            // With activation held back, Unity stops progress at 0.9, so reaching it means loading
            // has finished.
            while(asyncOp.progress < 0.9f)
            {
                _sceneLoadTime += Time.deltaTime;
                yield return null;
            }

            // Example: base 3 seconds and a 1.2-second load wait 1.8 seconds more; a load over 3
            // seconds waits 0.
            float leftWaitTime = Mathf.Clamp(_baseWaitTime - _sceneLoadTime, 0, _baseWaitTime);
            Debug.Log("LeftWaitTime: " + leftWaitTime);
            yield return new WaitForSeconds(leftWaitTime);

            asyncOp.allowSceneActivation = true;
        }

    }
}
