/*
 * Makes an object oscillate its local position, scale and Euler rotation around the values it had
 * at Start, optionally after a delay. Start records those rest values, picks for each of the nine
 * axes either the sine function or a pass-through, and chooses the per-frame step. Update calls
 * that step: UpdateTime counts up to startTime and then swaps itself for UpdateMove, which
 * advances one shared phase and rewrites every component through its chosen function. Axes with
 * zero speed keep whatever value the transform currently has.
 */
using UnityEngine;
using System;

public class BreathMove : MonoBehaviour
{
    /// <summary>
    /// Delay in seconds before the oscillation begins; zero starts it on the first frame.
    /// </summary>
    public float startTime = 0.0f;
    /// <summary>
    /// Each Radius/Speed pair is passed per axis to UpdateValue as amplitude and phase multiplier.
    /// </summary>
    public Vector3 posMoveRadius = Vector3.zero;
    public Vector3 posMoveSpeed = Vector3.zero;
    public Vector3 sclMoveRadius = Vector3.zero;
    public Vector3 sclMoveSpeed = Vector3.zero;
    public Vector3 rotMoveRadius = Vector3.zero;
    public Vector3 rotMoveSpeed = Vector3.zero;
    private Vector3 posDef = Vector3.zero;
    private Vector3 sclDef = Vector3.zero;
    private Vector3 rotDef = Vector3.zero;
    /// <summary>
    /// Shared phase in seconds for all axes; it runs from -π up to π, then jumps back to -π.
    /// </summary>
    private float curve = 0.0f;
    private float timer = 0.0f;
    private Vector3 tempVec;
    /// <summary>
    /// Per-frame step, replaced by UpdateMove once the delay has passed, so the delay is not tested
    /// every frame.
    /// </summary>
    private Action update;
    private Func<float, float, float, float, float> updatePosX;
    private Func<float, float, float, float, float> updatePosY;
    private Func<float, float, float, float, float> updatePosZ;
    private Func<float, float, float, float, float> updateSclX;
    private Func<float, float, float, float, float> updateSclY;
    private Func<float, float, float, float, float> updateSclZ;
    private Func<float, float, float, float, float> updateRotX;
    private Func<float, float, float, float, float> updateRotY;
    private Func<float, float, float, float, float> updateRotZ;

    void Start()
    {
        posDef = transform.localPosition;
        sclDef = transform.localScale;
        rotDef = transform.localEulerAngles;
        if (startTime != 0.0f)
        {
            update = UpdateTime;
        }
        else
        {
            update = UpdateMove;
        }
        // A zero speed would give sin(0) = 0 and pin the axis to its rest value, so such axes get
        // the pass-through and stay free.
        if (posMoveSpeed.x != 0.0f)
        {
            updatePosX = UpdateValue;
        }
        else
        {
            updatePosX = UpdateValueDummy;
        }
        if (posMoveSpeed.y != 0.0f)
        {
            updatePosY = UpdateValue;
        }
        else
        {
            updatePosY = UpdateValueDummy;
        }
        if (posMoveSpeed.z != 0.0f)
        {
            updatePosZ = UpdateValue;
        }
        else
        {
            updatePosZ = UpdateValueDummy;
        }
        if (sclMoveSpeed.x != 0.0f)
        {
            updateSclX = UpdateValue;  
        }
        else
        {
            updateSclX = UpdateValueDummy;
        }
        if (sclMoveSpeed.y != 0.0f)
        {
            updateSclY = UpdateValue;
        }
        else
        {
            updateSclY = UpdateValueDummy;
        }
        if (sclMoveSpeed.z != 0.0f)
        {
            updateSclZ = UpdateValue;
        }
        else
        {
            updateSclZ = UpdateValueDummy;
        }
        if (rotMoveSpeed.x != 0.0f)
        {
            updateRotX = UpdateValue;
        }
        else
        {
            updateRotX = UpdateValueDummy;
        }
        if (rotMoveSpeed.y != 0.0f)
        {
            updateRotY = UpdateValue;
        }
        else
        {
            updateRotY = UpdateValueDummy;
        }
        if (rotMoveSpeed.z != 0.0f)
        {
            updateRotZ = UpdateValue;
        }
        else
        {
            updateRotZ = UpdateValueDummy;
        }
    }

    void Update () {
        update();
	}

    #region update -> 数値の更新
    void UpdateTime()
    {
        timer += Time.deltaTime;
        // Once the accumulated time reaches startTime this step replaces itself; motion begins on
        // the next frame.
        if (timer >= startTime)
        {
            update = UpdateMove;
        }
    }

    void UpdateMove()
    {
        // Phase grows by the frame time until it reaches π; on that frame it is set to -π instead
        // of advanced.
        curve = (curve < Mathf.PI) ? curve + Time.deltaTime : -Mathf.PI;
        // Each transform property is read, edited and written back whole, because Vector3 is a
        // value type and its components can't be set on the transform directly.
        tempVec = transform.localPosition;
        tempVec.x = updatePosX(tempVec.x, posDef.x, posMoveRadius.x, posMoveSpeed.x);
        tempVec.y = updatePosY(tempVec.y, posDef.y, posMoveRadius.y, posMoveSpeed.y);
        tempVec.z = updatePosZ(tempVec.z, posDef.z, posMoveRadius.z, posMoveSpeed.z);
        transform.localPosition = tempVec;
        tempVec = transform.localScale;
        tempVec.x = updateSclX(tempVec.x, sclDef.x, sclMoveRadius.x, sclMoveSpeed.x);
        tempVec.y = updateSclY(tempVec.y, sclDef.y, sclMoveRadius.y, sclMoveSpeed.y);
        tempVec.z = updateSclZ(tempVec.z, sclDef.z, sclMoveRadius.z, sclMoveSpeed.z);
        transform.localScale = tempVec;
        tempVec = transform.localEulerAngles;
        tempVec.x = updateRotX(tempVec.x, rotDef.x, rotMoveRadius.x, rotMoveSpeed.x);
        tempVec.y = updateRotY(tempVec.y, rotDef.y, rotMoveRadius.y, rotMoveSpeed.y);
        tempVec.z = updateRotZ(tempVec.z, rotDef.z, rotMoveRadius.z, rotMoveSpeed.z);
        transform.localEulerAngles = tempVec;
    }
    #endregion

    #region 動的更新
    float UpdateValue(float floatValue, float defValue, float radius, float speed)
    {
        // Rest value plus sin(phase·speed)·radius; e.g. rest 10, radius 5, speed 2, phase 1.0
        // gives 10 + sin(2)·5 ≈ 14.55.
        return defValue + (Mathf.Sin(curve * speed) * radius);
    }

    float UpdateValueDummy(float floatValue, float defValue, float radius, float speed)
    {
        // Returns the current value, leaving the axis unchanged.
        return floatValue;
    }
    #endregion
}
