/*
 * First-person controller: each frame it reads move and aim axes through InputAxisWrapper, moves
 * the CharacterController, and turns the body for yaw and the tagged main camera for pitch. Touch
 * input sets absolute angles from a base captured when the right-side touch starts, while other
 * input rotates by scaled deltas each frame. Move also tracks drops onto ground more than 2.5
 * units below and sends TakeDamage on landing. PlayerDataManager events refresh smoothing and
 * sensitivity through UpdatePrefs, and SlowDown temporarily divides Speed by 10.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterMoveAndLook : MonoBehaviour
{
    public float Speed = 4.0F;
    
    private CharacterController controller;
    private GameObject mainCamera;
    /// <summary>
    /// Speed as it was in Awake; SpeedUp restores this value.
    /// </summary>
    private float SpeedCache;
    public float VerticalClamp;

    public bool smooth;
    /// <summary>
    /// Up to five recent scaled aim samples for the weighted average in Smooth; cleared whenever a
    /// touch starts or ends.
    /// </summary>
    List<Vector2> Values = new List<Vector2>();

    public float Sensitivity = 1;
    private float MoveX;
    private float MoveY;
    private float AimX;
    private float AimY;
    /// <summary>
    /// True while a right-side touch is held and SampleX/SampleY hold the angles captured when it
    /// began.
    /// </summary>
    private bool sampled;

    private float SampleY;
    private float SampleX;
    private float XScale;
    private float YScale;

    private Quaternion rotation;

    //---------------------------------
    // fix falling
    //-------------------------------

    private bool isFalling;
    private float FallDistance;
    private float FallTime;
    private RaycastHit Fall;

    private Rigidbody RB;

    // end ------------------

    void Awake()
    {
        // Captured before any SlowDown call, so it is the base speed the timer restores.
        SpeedCache = Speed;

        PlayerDataManager.UpdateData += new System.Action(UpdatePrefs);
        PlayerDataManager.UpdateUI += new System.Action(UpdatePrefs);

        RB = RB ?? GetComponent<Rigidbody>();
        controller = gameObject.GetComponent<CharacterController>();
        mainCamera = GameObject.FindGameObjectWithTag("MainCamera");

        // Converts raw axis deltas into degrees relative to screen size. For example, a width of
        // 1920 gives 45 / 1920 * 0.25 ≈ 0.00586. Y is negative so that upward input lowers the
        // camera's x angle, which tilts the view up.
        XScale = 45f / Screen.width * 0.25f;
        YScale = -30f / Screen.height * 0.25f;

        // Reads preferences once at startup, since the events above fire only on later changes.
        UpdatePrefs();
    }

    void OnDestroy()
    {
        PlayerDataManager.UpdateData -= new System.Action(UpdatePrefs);
        PlayerDataManager.UpdateUI -= new System.Action(UpdatePrefs);
    }

    void UpdatePrefs()
    {
        smooth = PlayerDataManager.Smooth;
        // A stored level of 0.02 becomes a multiplier of 2.
        Sensitivity = PlayerDataManager.SensitivityLevel * 100;
    }

    void Update()
    {
        // Nothing moves or turns unless the Rigidbody is kinematic.
        if (!RB.isKinematic)
            return;

        GetMoveData();
        GetAimData();

        Move();
        SampleRotation();
        Rotate();
    }

    void Move()
    {
        if (Mathf.Abs(MoveX) > Mathf.Epsilon || Mathf.Abs(MoveY) > Mathf.Epsilon)
        {
            // SimpleMove applies gravity itself and takes a velocity in units per second, so no
            // deltaTime is needed. The local forward and right vectors are turned into world space
            // so that movement follows the body's yaw.
            controller.SimpleMove(transform.TransformDirection((Vector3.forward * Speed * MoveY) + (Vector3.right * Speed * MoveX)));
        }
        else
            controller.SimpleMove(Vector3.zero);

        //---------------------------------
        // fix falling
        //-------------------------------
        if (!controller.isGrounded && !isFalling)
        {
            // This check starts only once per fall and only while airborne. It records the
            // distance to whatever is below, up to 50 units.
            if (Physics.Raycast(new Ray(transform.position, -transform.up), out Fall, 50))
            {
                FallDistance = Fall.distance;
                if (FallDistance > 2.5f)
                {
                    isFalling = true;
                    FallTime = 0;
                    Debug.Log("Fall " + FallDistance);
                }
            }
        }

        if (isFalling)
            FallTime += Time.deltaTime;

        if (controller.isGrounded && isFalling)
        {
            Debug.Log("Grounded");
            isFalling = false;
            if (FallTime > 0.5f)
            {
                // Damage is the drop distance squared, truncated. A measured drop of 4.0 gives 16,
                // while a drop of 2.6 gives 6. Landings after 0.5 s or less of airtime do no
                // damage.
                gameObject.SendMessage("TakeDamage", (int)(FallDistance * FallDistance), SendMessageOptions.DontRequireReceiver);
            }
        }
        // end ----------------
    }

    void Rotate()
    {
        if (System.Math.Abs(AimX) > Mathf.Epsilon || System.Math.Abs(AimY) > Mathf.Epsilon)
        {
            Vector2 Value = Smooth();
            if (InputAxisWrapper.TouchInput)
            {
                // For touch, the body's yaw is absolute: the sampled start angle plus the smoothed
                // accumulated value.
                transform.rotation = Quaternion.Euler(0, Value.x + SampleX, 0);
                mainCamera.transform.localRotation = ClampRotation(Value.y + SampleY);
            }
            else
            {
                // For mouse or stick input, Smooth returns the raw axes, so scaling happens here
                // and the body rotates incrementally.
                transform.Rotate(Vector3.up, Value.x * XScale * Sensitivity * 3);
                mainCamera.transform.localRotation = ClampRotation(mainCamera.transform.localRotation.eulerAngles.x, mainCamera.transform.localRotation.eulerAngles.x + (Value.y * YScale * Sensitivity * 3));
            }
        }
    }

    /// <summary>
    /// Euler x angles read back in the range 0 to 360. Values under 180 are clamped to [-V, V];
    /// otherwise they are clamped around 360. For example, with VerticalClamp 60, a current angle
    /// of 350 and a target of 290 gives 300.
    /// </summary>
    Quaternion ClampRotation (float value, float newvalue)
    {

        return value < 180f
            ? Quaternion.Euler(Mathf.Clamp(newvalue, -VerticalClamp, VerticalClamp), 0, 0)
            : Quaternion.Euler(Mathf.Clamp(newvalue, 360f - VerticalClamp, 360f + VerticalClamp), 0, 0);
    }

    /// <summary>
    /// Same clamp, but the side is chosen from the pitch sampled when the touch began.
    /// </summary>
    Quaternion ClampRotation(float newvalue)
    {

        return SampleY < 180f
            ? Quaternion.Euler(Mathf.Clamp(newvalue, -VerticalClamp, VerticalClamp), 0, 0)
            : Quaternion.Euler(Mathf.Clamp(newvalue, 360f - VerticalClamp, 360f + VerticalClamp), 0, 0);
    }

    void SampleRotation()
    {
        // When the touch is released, the base angles and smoothing history are reset.
        if (sampled && !InputAxisWrapper.RightTouch)
        {
            SampleX = 0;
            SampleY = 0;
            sampled = false;
            Values.Clear();
        }

        if (!sampled && InputAxisWrapper.RightTouch)
        {
            // On touch start, the current yaw and world pitch become the base that later touch
            // values add to.
            SampleX = transform.rotation.eulerAngles.y;
            SampleY = mainCamera.transform.rotation.eulerAngles.x;
            sampled = true;
            Values.Clear();
        }
    }

    Vector2 Smooth()
    {
        Vector2 Value;

        if (smooth)
        {
            // Keeps a window of at most five samples by dropping the oldest.
            if (Values.Count == 5)
                Values.RemoveAt(0);

            Values.Add(new Vector2(AimX * XScale * Sensitivity, AimY * YScale * Sensitivity));
            Value = new Vector2();
            int weightSum = 0;

            for (int i = 0; i < Values.Count; i++)
            {
                // Weights 1..n divided by their sum, so newer samples weigh more and equal samples
                // v give v.
                Value += Values[i] * (i + 1);
                weightSum += (i + 1);
            }

            Value /= weightSum;
        }
        else
            Value = new Vector2(AimX * XScale * Sensitivity, AimY * YScale * Sensitivity);

        // Non-touch input bypasses smoothing and pre-scaling; Rotate applies its own scale.
        if (!InputAxisWrapper.TouchInput)
            Value = new Vector2(AimX, AimY);

        return Value;
    }

    void GetMoveData()
    { 

        MoveX = InputAxisWrapper.GetAxis("Horizontal");
        MoveY = InputAxisWrapper.GetAxis("Vertical");
    }

    void GetAimData()
    { 
        AimX = InputAxisWrapper.GetAxis("Mouse X");
        AimY = InputAxisWrapper.GetAxis("Mouse Y");
    }

    void AntiCheat()
    {
        if (this.transform.position.y > 2.1f)
        {
            gameObject.SendMessage("TakeDamage", 1);
        }
    }

    public void SlowDown(float timer)
    {
        // A second call while already slowed divides again, but the first SpeedUp that fires still
        // restores SpeedCache.
        Speed = Speed / 10;
        Invoke("SpeedUp", timer);
    }

    void SpeedUp()
    {
        Speed = SpeedCache;
    }

}
