/*
 * Plays one sound at a time through a single shared AudioSource, since each static Play call stops
 * whatever is sounding before starting the new clip. Start must run before any static helper is
 * called, because it stores the instance and source those helpers read. Pressing C replays the
 * machine sound.
 */
using UnityEngine;

public class SFXEmitter : MonoBehaviour
{
    [SerializeField]
    private AudioClip MoveSound;
    [SerializeField]
    private AudioClip DeploySound;

    [SerializeField]
    private AudioClip MachineSound;

    private static AudioSource Source;
    private static SFXEmitter Current;

    void Start()
    {
        Current = this;
        Source = GetComponent<AudioSource>();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.C))
        {
            PlayMachineSound();
        }
    }

    public static void Play(AudioClip c)
    {
        Source.Stop();
        Source.clip = c;
        Source.Play();
    }

    public static void PlayMachineSound()
    {
        Play(Current.MachineSound);
    }

    public static void PlayMoveSound()
    {
        Play(Current.MoveSound);
    }

    public static void PlayDeploySound()
    {
        Play(Current.DeploySound);
    }
}
