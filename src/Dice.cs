/*
 * Controls a singleton physics die that survives scene loads. ThrowDice sets trigger_throw,
 * applies an upward impulse and a random torque, then a coroutine waits until the die has hit
 * something and nearly stopped. It then reads the top face from the Euler x and z angles into
 * DiceValue. Each frame, Check_Rb keeps a Rigidbody only on the client whose index matches the
 * current player. ResetDice, ActiveDice and IdleDice restore the start pose, show the die or hide
 * it.
 */
using System.Collections;
using UnityEngine;

public class Dice : MonoBehaviour
{
    private Rigidbody _rb;
    private Transform _ts;
    public float ThrowPower = 40f;
    public float TorquePower = 55f;

    public static Dice Instance { get; private set; }
    /// <summary>
    /// 0 after Start or ResetDice means no result yet; -1 means no face matched.
    /// </summary>
    public int DiceValue{ get; private set; }

    private Vector3 initialPosition;
    private Quaternion initialRotation;

    /// <summary>
    /// True from a throw until the next collision of any kind.
    /// </summary>
    public bool trigger_throw;
    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            // A second instance removes its whole GameObject, keeping the first one.
            Destroy(gameObject);
        }
    }
    void Start()
    {
        _rb = GetComponent<Rigidbody>();
        this._ts = GetComponent<Transform>();
        // Pose captured once here and restored by ResetDice.
        this.initialPosition = this._ts.position;
        this.initialRotation = this._ts.rotation;
        this.trigger_throw = false;
        DiceValue = 0;
    }

    void Update()
    {
        Check_Rb();
    }

    public void ThrowDice()
    {
        this.trigger_throw = true;
        // 施加隨機力矩
        Vector3 randomTorque = new Vector3(
            Random.Range(-this.TorquePower, this.TorquePower),
            Random.Range(-this.TorquePower, this.TorquePower),
            Random.Range(-this.TorquePower, this.TorquePower)
        );

        _rb.AddForce(new Vector3(0, ThrowPower, 0), ForceMode.Impulse);
        _rb.AddTorque(randomTorque, ForceMode.Impulse);
        StartCoroutine(Get_DiceValue());
    }

    IEnumerator Get_DiceValue()
    {
        // Requiring !trigger_throw means the die must have collided since the throw, so the still
        // moment before the impulse acts doesn't count.
        yield return new WaitUntil
        (
            () => this._rb.velocity.magnitude < 0.01f
        &&    this._rb.angularVelocity.magnitude < 0.01f 
        && !this.trigger_throw
        );

        this.DiceValue = this._Get_DiceValue(
            new Vector2(
                this._ts.eulerAngles.x,
                this._ts.eulerAngles.z
            )
        );
    }

    int _Get_DiceValue(Vector2 rotation)
    {
        // A 50-degree tolerance, tested in order so the first match wins: x = 80, z = 170 gives 5
        // because the x tests come first.
        float error_value = 50;
        if (rotation.x < 0)
        {
            rotation.x += 360;
        }
        if (rotation.y < 0)
        {
            rotation.y += 360;
        }
        if (Mathf.Abs(rotation.x - 270) < error_value)  // x = 270
        {
            return 1;
        }
        if (Mathf.Abs(rotation.x - 90) < error_value)   // x = 90
        {
            return 5;
        }
        if (Mathf.Abs(rotation.y - 180) < error_value) // z = 180
        {
            return 6;
        }
        if (Mathf.Abs(rotation.y - 90) < error_value) // z = 90
        {
            return 3;
        }
        if (Mathf.Abs(rotation.y - 270) < error_value) // z = 270
        {
            return 4;
        }
        if (Mathf.Abs(rotation.y) < error_value || Mathf.Abs(rotation.y) - 360 < error_value) // z = 0
        {
            return 2;
        }
        return -1;
    }

    public void ResetDice()
    {
        transform.position = initialPosition;
        transform.rotation = initialRotation;
        // A Rigidbody can be missing after Check_Rb removed it; the one added here keeps default
        // mass and drag, unlike Add_and_Set_Rb.
        if (_rb == null)
        {
            print("error");
            gameObject.AddComponent<Rigidbody>();
            _rb = gameObject.GetComponent<Rigidbody>();
        }
        _rb.velocity = Vector3.zero;
        _rb.angularVelocity = Vector3.zero;
        DiceValue = 0;
    }

    public void IdleDice()
    {
        // Deactivated first, so Update and Check_Rb stop running while the die is hidden.
        gameObject.SetActive(false);
        transform.position = Vector3.zero;
        transform.rotation = Quaternion.identity;
        _rb.velocity = Vector3.zero;
        _rb.angularVelocity = Vector3.zero;
    }

    public void ActiveDice()
    {
        gameObject.SetActive(true);
        ResetDice();
    }

    void OnCollisionEnter(Collision other)
    {
        this.trigger_throw = false;
    }

    // 因為模型要同步 但剛體無法同步 
    // 因此當輪到自己時 動態新增剛體
    private void Check_Rb()
    {
        
        // Only the active player's client simulates physics. Other clients drop the Rigidbody and
        // keep just the synced model.
        if (PhotonSystem_Battle.currentPlayerIndex == PhotonSystem_Battle.SelfPlayerIndex)
        {
            if (gameObject.GetComponent<Rigidbody>() == null)
            {
                this.Add_and_Set_Rb();
            }
            return;
        }
        if (gameObject.GetComponent<Rigidbody>() != null)
        {
            // Destroy is deferred, so the component still exists until the end of the frame.
            Destroy(gameObject.GetComponent<Rigidbody>());
        }
    }

    private void Add_and_Set_Rb()
    {
        gameObject.AddComponent<Rigidbody>();
        _rb = gameObject.GetComponent<Rigidbody>();
        // Mass 2 with no angular drag, so spin slows only through contact.
        _rb.mass = 2.0f;
        _rb.angularDrag = 0;
    }
}
