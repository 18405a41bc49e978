// Stand-in for the Unity engine (UnityEngine): Animator, audio, ParticleSystem, TextMesh, Canvas,
// Rigidbody2D (moved by the host's fixed steps) and the 2D colliders (no physics).
namespace UnityEngine
{
	public class Animator : Behaviour
	{
		public string lastTrigger { get; private set; }
		public void SetTrigger(string name) => lastTrigger = name;
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float time { get; set; }
		public bool isPlaying { get; private set; }
		public void Play() => isPlaying = true;
		public void Stop() { isPlaying = false; time = 0; }
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}

	public class ParticleSystem : Component
	{
		public Color startColor { get; set; } = Color.white;
		public float duration { get; set; } = 1f;
		public bool isPlaying { get; private set; }
		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
	}

	public class TextMesh : Component
	{
		public string text { get; set; } = "";
		public Color color { get; set; } = Color.white;
	}

	public class Canvas : Behaviour { }

	// After each FixedUpdate step the host moves the object by velocity and turns it by
	// angularVelocity (degrees/s); no gravity, no collisions.
	public class Rigidbody2D : Component
	{
		public Vector2 velocity { get; set; }
		public float angularVelocity { get; set; }
	}

	public class Collider2D : Behaviour { }
	public class BoxCollider2D : Collider2D { }
	public class CircleCollider2D : Collider2D { }
}
