using UnityEngine;
using System.Collections;

/// <summary>
/// The burst of a popped ball: takes the ball's colour, plays, and goes back to the pool.
/// </summary>
public class BallExplodeController : MonoBehaviour
{
    public void updateColor(Color color)
    {
        ParticleSystem particle = GetComponent<ParticleSystem>();
        particle.startColor = color;
        particle.Play();
        StartCoroutine(returnToPool());
    }

    IEnumerator returnToPool()
    {
        yield return new WaitForSeconds(1f);
        ObjectPool.Instance.killObject(gameObject);
    }
}
