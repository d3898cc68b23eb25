/*
 * A variant of the ghost lamp with a distinct end state. On start the card is offset and tinted
 * red. Fill then lerps its _VisibleOffset and two optional spotlight ranges while darkening
 * colour, shaking the camera and raising the feedback pitch. On trigger it plays the particles,
 * sets the glow to yellow with its animator in RedLightIdle, recolours the card, swaps the start
 * spots for the end lights, makes the vignette nearly opaque and tilts the lamp parent, then
 * glitches, resets colour and shake, and plays the explode clip.
 */
using UnityEngine;
using UnityEngine.Audio;

public class FlickeringGhostLampMilncerC : RadioTriggerable
{
    public GlowingObject glow;

    public GlowingObject lightCard;

    public ParticleSystem particle;
    
    public Light backgroundSpot;
    public Light foregroundSpot;

    public Light endBackLight;
    public Light endForeLight;

    public SpriteRenderer vingette;

    public GameObject lampParent;    

    public float offLightRange = 14f;
    public float onLightRange = 30f;

    public float foregroundoffRange = 14f;
    public float foregroundonRange = 30f;

    public float offIntensity = 1f;
    public float onIntensity = 4f;

    public float offRange = 0.55f;
    public float onRange;

    public Color postGlowCardColor = Color.white;

    public AudioMixerGroup chan;
    public AudioSource lightAudioFeedBack;
    public AudioClip lampExplodeSFX;
    private bool isFinished = false;

    private void Start()
    {
        // This start value holds only until the first fill above zero overwrites it through the
        // lerp below.
        lightCard.SetProperty("_VisibleOffset", 2f);
        lightCard.color = Color.red;
    }

    protected override void OnFillUpdated(float newFill)
    {
        // The isFinished guard keeps later fill updates from undoing the end state set in
        // OnTriggered.
        if (newFill > 0 && !isFinished)
        {
            lightCard.SetProperty("_VisibleOffset", Mathf.Lerp(this.offRange, this.onRange, newFill));

            if (backgroundSpot)
            {
                backgroundSpot.range = Mathf.Lerp(this.offLightRange, this.onLightRange, newFill);
            }
            if (foregroundSpot)
            {
                foregroundSpot.range = Mathf.Lerp(this.foregroundoffRange, this.foregroundonRange, newFill);
            }

            StaticScriptCommands.SetColorShift(newFill * -0.2f, newFill * -0.2f, newFill * -0.2f);
            StaticScriptCommands.SetCameraShake(Mathf.Sqrt(newFill) * 0.1f);

            if (newFill > 0.9f)
            {
                if (Random.Range(0, 10) > 7)
                {
                    StaticScriptCommands.InvertColorShift();
                }
                else
                {
                    StaticScriptCommands.SetColorShift(newFill * -0.2f, newFill * -0.2f, newFill * -0.2f);
                }
            }
            if (lightAudioFeedBack)
            {
                lightAudioFeedBack.pitch = 1f + newFill;
            }

        }


    }

    protected override void OnTriggered(TriggerState state)
    {
        isFinished = true;
        particle.Play();
        lightCard.intensity = 2.75f;
        // Play on layer 0 starts the RedLightIdle state on the glow object's Animator at once,
        // without a transition.
        glow.gameObject.GetComponent<Animator>().Play("RedLightIdle", 0);
        glow.color = Color.yellow;
        glow.intensity = 3.7f;
        lightCard.color = postGlowCardColor;
        // The second value is 0.1 here, where the other lamps pass 0.3.
        YieldHelper.StartCoroutine(StaticScriptCommands.QuickGlitch(0.1f, 0.1f));
        StaticScriptCommands.ResetColorCorrect();

        if (backgroundSpot)
        {
            backgroundSpot.gameObject.SetActive(false);
        }
        if (foregroundSpot)
        {
            foregroundSpot.gameObject.SetActive(false);
        }
        if (endBackLight)
        {
            endBackLight.gameObject.SetActive(true);
        }
        if (endForeLight)
        {
            endForeLight.gameObject.SetActive(true);
        }
        if (vingette)
        {
            // 0.95 leaves the vignette nearly opaque.
            vingette.SetAlpha(0.95f);
        }
        if (lampParent)
        {
            // This sets absolute angles rather than adding to them, so a repeated trigger leaves
            // the same tilt of -12 degrees about z.
            lampParent.transform.eulerAngles = new Vector3(0, 0f, -12f);
        }
        StaticScriptCommands.SetCameraShake(0f);
        if (chan && lampExplodeSFX)
        {
            Debug.Log("Doing This");
            YieldHelper.StartCoroutine(StaticScriptCommands.PlaySoundOnce(lampExplodeSFX, chan, 0.5f));
        }
        if (lightAudioFeedBack)
        {
            lightAudioFeedBack.Stop();
        }
    }
}
