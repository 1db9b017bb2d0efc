/*
 * Smooths a float toward a target with frame-rate-based linear interpolation. Each Evaluate moves
 * Value by damping × deltaTime of the remaining gap: from 0 toward 10 with damping 0.05 and
 * deltaTime 0.02, Value becomes 0.01.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

[System.Serializable]
public class Smooth
{

    [SerializeField]
    private float damping;
    [SerializeField]
    private float desiredValue;

    public Smooth()
        : this(0)
    {
    }

    public Smooth(float initialValue)
        : this(initialValue, 0.05F)
    {
    }

    public Smooth(float initialValue, float damping)
    {
        desiredValue = initialValue;
        Value = initialValue;
        this.damping = damping;
    }

    public float DesiredValue
    {
        get
        {
            return desiredValue;
        }
        set
        {
            this.desiredValue = value;
        }
    }

    public float Damping
    {
        get
        {
            return damping;
        }
        set
        {
            damping = value;
        }
    }

    public float Value
    {
        get;
        private set;
    }

    public float Evaluate()
    {
        return Evaluate(desiredValue);
    }

    public float Evaluate(float desiredValue)
    {
        this.desiredValue = desiredValue;
        // Lerp clamps its factor to 1, so damping × deltaTime of 1 or more jumps straight to the
        // target.
        Value = Mathf.Lerp(Value, this.desiredValue, damping * Time.deltaTime);
        return Value;
    }
}
