/*
 * Keeps an Animation component cycling through its clips, picking the next in order, at random, or
 * at random but never the same clip twice in a row.
 */
using UnityEngine;

public class PlayRepeatedAnimations : MonoBehaviour {
	
	public PlayRepeatedAnimationsMode mode = PlayRepeatedAnimationsMode.RANDOM_ALWAYS_DIFFERENT_FROM_LAST;
	private int index;
	
	void Awake() {
	}
	
	// Use this for initialization
	void Start () {
		PlayAnimation(true);
	}
	
	void Update() {
		// A new clip starts when playback stops or the current clip's time reaches its length.
		if(animation.isPlaying == false || animation[animation.clip.name].time >= animation.clip.length) {
			PlayAnimation(false);
		}
	}
	
	private void PlayAnimation(bool start) {
		switch(mode) {
			case PlayRepeatedAnimationsMode.IN_ORDER:
			{
				if(start) {
					index = 0;
				}
				else {
					index ++;
					index %= animation.GetClipCount();
				}
				break;
			}
			case PlayRepeatedAnimationsMode.RANDOM:
			{
				index = Random.Range(0, animation.GetClipCount());
				break;
			}
			case PlayRepeatedAnimationsMode.RANDOM_ALWAYS_DIFFERENT_FROM_LAST:
			{
				if(start) {
					index = Random.Range(0, animation.GetClipCount());
				}
				else {
					if(animation.GetClipCount() > 1) {
						// Draws from one fewer slot and skips past the current index: with 4 clips
						// and index 2, draws 0, 1 and 2 map to 0, 1 and 3.
						int newindex = Random.Range(0, animation.GetClipCount()-1);
						index = (newindex >= index) ? (newindex + 1) : (newindex);
					}
					else {
						index = 0;
					}
				}
				break;
			}
		}
		
		int i = 0;
		// Plays the state at that position in the Animation's enumeration order.
		foreach (AnimationState state in animation) {
			if(i == index) {
				animation.clip = state.clip;
				animation.Play(state.name);
				
				break;
			}
			
			i ++;
		}
	}
}
