using UnityEngine;

public static class AudioSystem
{
    static AudioSource source;

    // Plays the clip "sounds/NAME" from Resources.
    public static void playEffect(string name)
    {
        if (source == null)
        {
            source = new GameObject("AudioSystem").AddComponent<AudioSource>();
        }
        source.PlayOneShot(Resources.Load<AudioClip>("sounds/" + name));
    }
}
