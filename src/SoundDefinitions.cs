/*
 * Holds four audio clips, each in its own named field.
 */
using UnityEngine;

public class SoundDefinitions : ScriptableObject
{
    public AudioClip playerContactLevel;
    public AudioClip playerContactPlayer;
    public AudioClip playerJump;
    public AudioClip playerContactMask;
}
