/*
 * Draws a beam from startPosition to endPosition by driving each LaserLine's line renderer and
 * particle system every frame. LaserRenderer owns the shared clock: OnEnable resets it, and Update
 * advances it and passes it to every line together with the positions, the cleanup flag and the
 * width modifier. Cleanup restarts the clock and switches the lines from their pulse curve to
 * their end curve. Once cleanupTime has passed in that mode, the PoolObject component's Cleanup is
 * called. SetColor and SetVisible only pass the call on to each line.
 */
using UnityEngine;

[RequireComponent(typeof(PoolObject))]
public class LaserRenderer : MonoBehaviour
{
    public Vector3 startPosition;
    public Vector3 endPosition;
    public float cleanupTime;
    public bool cleaningUp;

    public LaserLine[] laserLines;

    private float timePassed;
    public float widthModifier = 1;

    /// <summary>
    /// State is reset each time the object is enabled, because a cleaningUp flag or width left over
    /// from an earlier use would otherwise carry over and make the lines follow the end curve. The
    /// positions are applied at once, so the first frame does not wait for Update.
    /// </summary>
    private void OnEnable()
    {
        timePassed = 0;
        cleaningUp = false;
        widthModifier = 1;
        UpdateAppearance();
    }

    public void SetColor(Color color)
    {
        for (int i = 0; i < laserLines.Length; i++)
        {
            laserLines[i].InitAppearance(color);
        }
    }

    public void SetWidth(float newWidth)
    {
        widthModifier = newWidth;
    }

    public void Cleanup()
    {
        // The clock restarts at zero, so endCurve is evaluated from its beginning, and cleanupTime
        // is measured from this call.
        timePassed = 0;
        cleaningUp = true;
    }

    private void Update()
    {
        timePassed += Time.deltaTime;
        UpdateAppearance();
        if (cleaningUp && timePassed >= cleanupTime)
        {
            GetComponent<PoolObject>().Cleanup();
        }
    }

    private void UpdateAppearance()
    {
        for (int i = 0; i < laserLines.Length; i++)
        {
            laserLines[i].UpdateAppearance(timePassed, startPosition, endPosition, cleaningUp, widthModifier);
        }
    }

    public void SetVisible(bool visible)
    {
        for (int i = 0; i < laserLines.Length; i++)
        {
            laserLines[i].SetVisible(visible);
        }
    }

}

[System.Serializable]
public class LaserLine
{
    public AnimationCurve pulseCurve;
    public AnimationCurve endCurve;
    public float baseWidth;
    public LineRenderer lineRenderer;
    public ParticleSystem particleSystem;
    public bool useColor;
    public bool particleUseColor;
    public bool particleUseStartPos;

    /// <summary>
    /// If useColor is false, the line keeps its own colours. The end colour is the average of the
    /// colour and white. For example, red (1,0,0,1) gives (1,0.5,0.5,1), so the beam fades lighter
    /// towards its end.
    /// </summary>
    public void InitAppearance(Color color)
    {
        if (useColor)
        {
            lineRenderer.startColor = color;
            lineRenderer.endColor = (color + Color.white) / 2;
        }
        if (particleUseColor && particleSystem != null)
        {
            particleSystem.startColor = (color + Color.white) / 2;
        }
    }

    public void UpdateAppearance(float timePassed, Vector3 startPosition, Vector3 endPosition, bool cleaningUp, float widthModifier)
    {
        if (particleSystem != null)
        {
            UpdateParticleSystem(startPosition, endPosition, cleaningUp);
        }

        // Width is curve value × baseWidth × widthModifier. For example, a curve value of 0.8 with
        // baseWidth 0.2 and modifier 1.5 gives 0.24.
        if (cleaningUp)
        {
            lineRenderer.widthMultiplier = endCurve.Evaluate(timePassed) * baseWidth * widthModifier;
        }
        else
        {
            lineRenderer.widthMultiplier = pulseCurve.Evaluate(timePassed) * baseWidth * widthModifier;
        }
        // This needs the line renderer to have at least two positions, because index 0 and index 1
        // are written every frame.
        lineRenderer.SetPosition(0, startPosition);
        lineRenderer.SetPosition(1, endPosition);
    }

    private void UpdateParticleSystem(Vector3 startPosition, Vector3 endPosition, bool cleaningUp)
    {
        // Play and Stop are called only when the playing state differs from the wanted one.
        if (!cleaningUp && !particleSystem.isPlaying)
        {
            particleSystem.Play();
        }
        else if (cleaningUp && particleSystem.isPlaying)
        {
            particleSystem.Stop();
        }

        // With particleUseStartPos set, the emitter sits at the start and its up axis points along
        // the beam.
        if (particleUseStartPos)
        {
            particleSystem.transform.rotation = Quaternion.FromToRotation(Vector3.up, (endPosition - startPosition).normalized);
            particleSystem.transform.position = startPosition;
        }
        else
        {
            // Otherwise the emitter is centred on the beam, with its right axis along it and a
            // shape radius of half the length. For example, a start of (0,0,0) and an end of
            // (4,0,0) give position (2,0,0) and radius 2.
            particleSystem.transform.rotation = Quaternion.FromToRotation(Vector3.right, (endPosition - startPosition).normalized);
            particleSystem.transform.position = (startPosition + endPosition) / 2;
            var shape = particleSystem.shape;
            shape.radius = Vector3.Distance(startPosition, endPosition) / 2;
        }
    }

    public void SetVisible(bool visible)
    {
        lineRenderer.enabled = visible;
        if (particleSystem != null)
        {
            // The particle object stays active and is only moved between the "Bullet0" and
            // "Default" layers, while the line renderer itself is switched on or off.
            particleSystem.gameObject.layer = (visible) ? LayerMask.NameToLayer("Bullet0") : LayerMask.NameToLayer("Default");
        }
    }

}
