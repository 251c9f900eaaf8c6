/*
 * Binds a slider to either music or SFX volume, chosen by control. Awake copies the SoundManager
 * level into the slider and GameManager. Each setter applies and saves the slider value only when
 * control matches its type and the slider is interactable.
 */
using UnityEngine; 
using UnityEngine.UI; 
using TMPro; 
 
public class VolumeControl : MonoBehaviour 
{ 
	public enum volumeType{Music, SFX};
    public volumeType control;
    private Slider mainSlider; 
 
    void Awake() 
    { 
		mainSlider = GetComponent<Slider>(); 
		if(control == VolumeControl.volumeType.Music)
		{
			mainSlider.value = SoundManager.GetVolumeMusic ();
			GameManager.instance.musicLevel = mainSlider.value;
		}
		if(control == VolumeControl.volumeType.SFX)
		{
			mainSlider.value = SoundManager.GetVolumeSFX ();
			GameManager.instance.sfxLevel = mainSlider.value;
		}
    } 
 
    public void SetMusicVolume() 
    { 
		// A non-interactable slider changes nothing, even if its value moves.
		if(mainSlider.interactable)
		{
			if(control == VolumeControl.volumeType.Music)
			{
				SoundManager.SetVolumeMusic (mainSlider.value);
				GameManager.instance.musicLevel = mainSlider.value;
				GameManager.instance.SaveVolumeLevels ();
			}
		}
    } 
 
    public void SetSFXVolume() 
    { 
		if(mainSlider.interactable)
		{
			if(control == VolumeControl.volumeType.SFX)
			{
				SoundManager.SetVolumeSFX (mainSlider.value);
				GameManager.instance.sfxLevel = mainSlider.value;
				GameManager.instance.SaveVolumeLevels ();
			}
		}
    } 
} 
