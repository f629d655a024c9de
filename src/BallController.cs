using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Unity component for a thrown ball: Spawn places and launches it, trigger and collision callbacks
/// report scores, misses and hoop hits to GameController.instance, and Idle hides it again. Start
/// caches the body, collider and material these methods use.
/// </summary>
public class BallController : MonoBehaviour
{
    private Transform ballTransform;
    private Rigidbody ballBody;
    private SphereCollider ballCollider;
    public Vector3 throwForce;
    [HideInInspector]
    public bool dead=true,success,fuckedUp;

    public List<ParticleSystem> effects;

    public Texture2D defaultTex,fireTex;

    public Color defaultFlashColor, fireFlashColor;

    public Transform shadow;

    private Vector3 shadowPos,shadowScale;

    private Quaternion shadowRotation;

    private int hits = 0;

    private bool perfect = true;

    private Material material;

    public Vector3 idleRotation;

    public bool useGradientFlashColor;

    public Gradient gradientFlashColor;

    public AudioClip hitSound;

    void Update()
    {
        if(fuckedUp)return;
        shadowPos.x = ballTransform.position.x;
        // The shadow's height is capped at -10, so it stays on that plane while the ball is above
        // it.
        shadowPos.y = Mathf.Min(-10,ballTransform.position.y);
        shadowPos.z = ballTransform.position.z;
        shadow.position = shadowPos;
        // The shadow shrinks as the ball rises: at y = -10 the scale is 5, at y = 7 it is 2.5, and
        // above 7 it drops below 2.5.
        float scale = 2.5f + 2.5f * (1f-(ballTransform.position.y + 10)/17);
        shadowScale.x = shadowScale.y = shadowScale.z = scale;
        shadow.localScale = shadowScale;
        shadow.rotation = shadowRotation;
    }

    void Start()
    {
        ballTransform = transform;
        ballBody = GetComponent<Rigidbody>();
        ballCollider = GetComponent<SphereCollider>();
        ballBody.maxAngularVelocity = 20;
        shadowPos = new Vector3();
        shadowScale = new Vector3();
        shadowRotation = Quaternion.Euler(new Vector3(90,0,0));
        material = GetComponent<MeshRenderer>().material;
        // Start ends by deactivating the object, so the ball stays hidden until SpawnAtZ
        // reactivates it.
        Idle();
    }

    public void SetBallState(GameController.GameComboState gameState)
    {
        if(fuckedUp)return;
        ResetEffects();
        if (gameState == GameController.GameComboState.FIRE)
        {
            // FIRE also plays effects[1] and swaps in the fire texture, on top of the indexed
            // effect below.
            effects[1].Play();
            material.mainTexture = fireTex;
        }

        if (gameState != GameController.GameComboState.NONE)
        {
            // Effects are indexed by enum value minus one, so a state with value 1 plays
            // effects[0]. The list needs an entry for every non-NONE state.
            effects[(int) gameState - 1].Play();
        }
    }

    public void ResetEffects()
    {
        if(fuckedUp)return;
        for (int i = 0; i < effects.Count; i++)
        {
            effects[i].Stop();
        }
        material.mainTexture = defaultTex;
    }

    public void Idle()
    {
        if(fuckedUp)return;
        ballBody.isKinematic = dead = true;
        ResetEffects();
        gameObject.SetActive(false);
    }

    void OnTriggerEnter(Collider other)
    {
        if(fuckedUp)return;
        if (other.CompareTag("Score"))
        {
            success = true;
            GameController.instance.Score(perfect);
        }
        else if (other.CompareTag("Miss"))
        {
            if (!success)
            {
                // Only a ball that has not already scored reports a miss.
                GameController.instance.Miss(transform.position, false);  
            }
        }
        else if (other.CompareTag("Die"))
        {
            Idle();
        }
    }

    void OnCollisionEnter(Collision other)
    {
        if(fuckedUp)return;
        if (other.collider.CompareTag("Hoop"))
        {
            // A squared relative speed above 80 means a speed over about 8.94 units per second.
            // Pitch grows by 0.1 per loud hit, so the third one plays at 1.2.
            if (other.relativeVelocity.sqrMagnitude > 80)
            {
                GameController.instance.soundController.PlayPitch(SoundController.Sounds.BALL_HIT, 1 + 0.1f * hits, 1);
                hits++;    
            }
            
            // Any hoop contact, even a soft one, rules out a perfect score for this throw.
            perfect = false;
        }
    }

    public void Spawn(GameController.GameComboState gameState)
    {
        if(fuckedUp)return;
        // The spawn depth is spread uniformly between -2.5 and 2.5.
        float zPos = -2.5f + Random.Range(0, 5f); 
        SpawnAtZ(gameState, zPos);
    }

    public void SpawnAtZ(GameController.GameComboState gameState, float zPos)
    {
        if(fuckedUp)return;
        // Per-throw state (hits, success, perfect, dead) is reset here, so each spawn starts a
        // fresh throw.
        hits = 0;
        gameObject.SetActive(true);
        GameController.instance.player.RegisterNetCollider(ballCollider);
        ballBody.isKinematic = true;
        ballBody.position = new Vector3(17.7f, -10, zPos);
        ballTransform.position = new Vector3(17.7f, -10, zPos);
        ballBody.isKinematic = false;
        ballBody.AddForce(throwForce);
        ballBody.AddTorque(new Vector3(0,0,-200));
        ballTransform.localScale = Vector3.one*2;
        success = false;
        perfect = true;
        dead = false;
        ballTransform.rotation = Random.rotation;
        SetBallState(gameState);
        GameController.instance.soundController.Play(SoundController.Sounds.THROW, 0.75f);
    }
}
