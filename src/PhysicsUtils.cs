using UnityEngine;

public class PhysicsUtils
{
    private const float epsilon = 0.001f;

    public enum DragMode
    {
        None,
        Linear,     // applies a constant drag
        Exponential,// applies drag proportional to the speed.
        DoubleExp,  // applies drag proportional to the squared speed.
    }
    /// <summary>
    /// Calculates a resulting movement, dragged by the given drag mode.
    /// </summary>
    public static Vector2 CalculateDraggedMovement(Vector2 movement, float coefficientMultiplier, DragMode dragMode, float elapsedTime)
    {
        // With no drag the input is returned untouched, so zero or negative coefficients only
        // matter for the other modes.
        if (dragMode == DragMode.None) return movement;

        float modifiedCoefficient = coefficientMultiplier;
        // Example: speed 3 and multiplier 2 give coefficient 6 here, or 18 in DoubleExp mode.
        if (dragMode == DragMode.Exponential) modifiedCoefficient *= movement.magnitude;
        else if (dragMode == DragMode.DoubleExp) modifiedCoefficient *= movement.magnitude * movement.magnitude;

        // calculate the movementsystem-relative distance we should move the target by
        Vector2 movementDelta = movement.normalized * modifiedCoefficient * elapsedTime;
        // Clamping to the full magnitude means drag can bring movement to zero but never reverse
        // it.
        if (movementDelta.magnitude > movement.magnitude)
        {
            // don't let the delta go over the target
            movementDelta = movementDelta.normalized * movement.magnitude;
        }

        return movement - movementDelta;
    }

    /// <summary>
    /// Applies velocity change, based on a maximum change parameter, which is updated by the elapsed time.
    /// </summary>
    public static Vector2 CalculatePhysicsMotion(Vector2 currentMovement, Vector2 desiredMovement, float maxChangeMPS, float elapsedTime)
    {
        Vector2 velocityChange = desiredMovement - currentMovement;
        // Changes at or below epsilon snap to no change, so a zero-length difference is never
        // clamped.
        if (velocityChange.magnitude > epsilon) velocityChange = Vector2.ClampMagnitude(velocityChange, maxChangeMPS * elapsedTime);
        else velocityChange = Vector2.zero;

        // Example: from (0,0) towards (10,0) with maxChangeMPS 4 and elapsedTime 0.5, the result
        // is (2,0).
        return currentMovement + velocityChange;
    }

    /// <summary>
    /// Quantizes a given direction based on a number of directions to pull to.
    /// This is useful for overriding a given input direction, to map it to some discrete value.
    /// Can be useful for retro pixel-esqe games or enforcing a fixed input.
    /// Bias decides how far towards the nearest discrete direction the vector is pulled. Values must be between 0 and 1. 
    /// </summary>
    public static Vector2 GetQuantizedDirection(Vector2 inputDirection, float bias = 1f, int directions = 8)
    {
        Vector2 initial = inputDirection.normalized;
        // SignedAngle is measured from up in degrees, and the rotation below is also applied to
        // up, so both use the same origin.
        float angle = Vector2.SignedAngle(Vector2.up, initial);
        angle /= 360f;
        // Example: 8 directions, angle 50 gives 50/360*8 = 1.11, rounded to 1, so the angle
        // becomes 45.
        angle = Mathf.Round(angle * directions);
        angle = angle / directions;
        angle *= 360;

        // The input magnitude is kept, so a zero input stays zero.
        return (initial * (1f - bias) + GetRotated(Vector2.up, angle * Mathf.Deg2Rad) * bias).normalized * inputDirection.magnitude;
    }

    /// <summary>
    /// Returns the vector rotated by the given angle, in radians.
    /// </summary>
    public static Vector2 GetRotated(Vector2 vector, float angle)
    {
        float cosAngle = Mathf.Cos(angle);
        float sinAngle = Mathf.Sin(angle);

        // Standard counter-clockwise rotation of the vector by the angle.
        float newX = (vector.x * cosAngle) - (vector.y * sinAngle);
        float newY = (vector.y * cosAngle) + (vector.x * sinAngle);

        vector.x = newX;
        vector.y = newY;

        return vector;
    }

    /// <summary>
    /// Enforce a max deviation of the deviant vector from the subject, moving the subject appropriately to accomodate.
    /// </summary>
    public static Vector2 EnforceMaximumDeviation(Vector2 subject, Vector2 deviant, float maxDeviation)
    {
        Vector2 newSubject = subject;

        Vector2 delta = deviant - subject;
        float deviation = delta.magnitude;
        if (deviation > maxDeviation)
        {
            // The subject moves along the line toward the deviant by only the excess, leaving it
            // exactly maxDeviation away.
            newSubject += delta.normalized * (deviation - maxDeviation);
        }

        return newSubject;
    }
}
