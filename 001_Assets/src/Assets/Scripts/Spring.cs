/*
 * A damped spring stepped once per frame by explicit Euler. Evaluate derives spring and damper
 * forces from the given distance and the speed kept from earlier calls, updates the speed, then
 * moves the distance. With constants 2 and 0.25, distance 1, speed 0 and deltaTime 0.1, speed
 * becomes -0.2 and Evaluate returns 0.98.
 */
using UnityEngine;

[System.Serializable]
public class Spring
{
    public Spring()
        : this(2.0F, 0.25F)
    {
    }

    [SerializeField]
    private float springConstant = 2.0F;
    [SerializeField]
    private float damperConstant = 0.25F;

    public Spring(float springConstant, float damperConstant)
    {
        SpringConstant = springConstant;
        DamperConstant = damperConstant;
        Reset();
    }

    public float SpringConstant
    {
        get
        {
            return springConstant;
        }
        set
        {
            springConstant = value;
        }
    }

    public float SpringForce
    {
        get;
        private set;
    }

    public float DamperConstant
    {
        get
        {
            return damperConstant;
        }
        set
        {
            damperConstant = value;
        }
    }

    public float DamperForce
    {
        get;
        private set;
    }

    public float Speed
    {
        get;
        private set;
    }

    public float Distance
    {
        get;
        private set;
    }

    public float Evaluate(float distance)
    {
        Distance = distance;
        SpringForce = -distance * SpringConstant;
        DamperForce = -Speed * DamperConstant;
        // Speed persists across calls; Reset sets it back to zero.
        Speed += (SpringForce + DamperForce) * Time.deltaTime;
        Distance += Speed * Time.deltaTime;
        return Distance;
    }

    public void Reset()
    {
        SpringForce = 0;
        DamperForce = 0;
        Distance = 0;
        Speed = 0;
    }
}
