/*
 * Every 1.5 seconds of real time, draws one random number and uses it to restart some of the
 * fairy's head, eye and wing animators.
 */
using UnityEngine;

public class FairyAnimation : MonoBehaviour {

	// Use this for initialization
	void Start () {
		lastAnimationTime = Time.realtimeSinceStartup;
	}
	
	// Update is called once per frame
	void Update () {
		// realtimeSinceStartup ignores Time.timeScale, so the timer keeps running while the game
		// is paused.
		if( Time.realtimeSinceStartup - lastAnimationTime > 1.5f)
		{
			float fRand = Random.Range(0.0f, 1.0f);
			
			// The ranges overlap: 0.25 plays the head only, 0.4 plays head and eyes, 0.6 plays
			// eyes and wings, 0.5 plays only the eyes, and values at or below 0.2 or at or above
			// 0.8 play nothing.
			if( fRand > 0.2f && fRand < 0.5f)
			{
				HeadAnimation.Rebind();
				HeadAnimation.Play("FairyMotion");
			}
			if( fRand > 0.3f && fRand < 0.8f)
			{
				EyeAnimation.Rebind();
				EyeAnimation.Play("FairEye");
			}
			if( fRand > 0.5f && fRand < 0.8f)
			{
				WingAnimation.Rebind();
				WingAnimation.Play("FairWings");
			}
			
			lastAnimationTime = Time.realtimeSinceStartup;
		}
	}
	
	float lastAnimationTime;
	
	public Animator HeadAnimation;
	public Animator EyeAnimation;
	public Animator WingAnimation;
}
