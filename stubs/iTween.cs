// A plain stand-in for the iTween library (MoveTo, RotateTo, Hash, EaseType), written for this project.
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A tween that moves or turns its object in Update, then removes itself. Arguments (Hash):
/// "position" / "rotation" (Vector3, euler degrees), "time" (seconds, default 1) or "speed" (units or
/// degrees per second), "easetype" (EaseType or its name, default easeOutExpo), "islocal",
/// "onstart"/"onstarttarget"/"onstartparams" and "oncomplete"/"oncompletetarget"/"oncompleteparams"
/// (method names sent to the target GameObject, the tweened one by default). A new tween of the same
/// kind on an object replaces the running one.
/// </summary>
public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		easeInQuad, easeOutQuad, easeInOutQuad,
		easeInCubic, easeOutCubic, easeInOutCubic,
		easeInQuart, easeOutQuart, easeInOutQuart,
		easeInQuint, easeOutQuint, easeInOutQuint,
		easeInSine, easeOutSine, easeInOutSine,
		easeInExpo, easeOutExpo, easeInOutExpo,
		easeInCirc, easeOutCirc, easeInOutCirc,
		linear, spring,
		easeInBounce, easeOutBounce, easeInOutBounce,
		easeInBack, easeOutBack, easeInOutBack,
		easeInElastic, easeOutElastic, easeInOutElastic,
		punch
	}

	private Hashtable m_Args;
	private bool m_Rotate;
	private bool m_Local;
	private bool m_Stopped;
	private EaseType m_Ease;
	private float m_Duration;
	private float m_Elapsed;
	private Vector3 m_From;
	private Vector3 m_To;

	/// <summary>Pairs of key and value into a Hashtable (keys lower-cased).</summary>
	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable(args.Length / 2);
		for (int i = 0; i + 1 < args.Length; i += 2)
			table[args[i].ToString().ToLowerInvariant()] = args[i + 1];
		return table;
	}

	/// <summary>Moves target to "position" (world, or local when "islocal").</summary>
	public static void MoveTo(GameObject target, Hashtable args)
	{
		Launch(target, args, false);
	}

	/// <summary>Turns target to the euler angles "rotation", each angle the shorter way round.</summary>
	public static void RotateTo(GameObject target, Hashtable args)
	{
		Launch(target, args, true);
	}

	private static void Launch(GameObject target, Hashtable args, bool rotate)
	{
		foreach (iTween running in target.GetComponents<iTween>())
		{
			if (running.m_Rotate == rotate && !running.m_Stopped)
			{
				running.m_Stopped = true;
				Destroy(running);
			}
		}
		// The arguments are set before the component's first frame, so Start sees them.
		iTween tween = target.AddComponent<iTween>();
		tween.m_Args = args;
		tween.m_Rotate = rotate;
	}

	private void Start()
	{
		if (m_Stopped)
			return;
		m_Local = m_Args.ContainsKey("islocal") && Convert.ToBoolean(m_Args["islocal"]);
		m_Ease = EaseType.easeOutExpo;
		if (m_Args.ContainsKey("easetype"))
		{
			object e = m_Args["easetype"];
			m_Ease = e is EaseType ? (EaseType)e : (EaseType)Enum.Parse(typeof(EaseType), e.ToString(), true);
		}
		m_From = m_Rotate ? CurrentRotation().eulerAngles : (m_Local ? transform.localPosition : transform.position);
		m_To = (Vector3)m_Args[m_Rotate ? "rotation" : "position"];
		if (m_Rotate)
			m_To = new Vector3(ShortWay(m_From.x, m_To.x), ShortWay(m_From.y, m_To.y), ShortWay(m_From.z, m_To.z));
		if (m_Args.ContainsKey("speed"))
			m_Duration = Vector3.Distance(m_From, m_To) / Convert.ToSingle(m_Args["speed"]);
		else
			m_Duration = m_Args.ContainsKey("time") ? Convert.ToSingle(m_Args["time"]) : 1f;
		Callback("onstart");
	}

	private void Update()
	{
		if (m_Stopped)
			return;
		m_Elapsed += Time.deltaTime;
		float t = m_Duration > 0f ? Mathf.Clamp01(m_Elapsed / m_Duration) : 1f;
		Apply(t >= 1f ? m_To : Vector3.LerpUnclamped(m_From, m_To, Ease(m_Ease, t)));
		if (t >= 1f)
		{
			m_Stopped = true;
			Destroy(this);
			Callback("oncomplete");
		}
	}

	private Quaternion CurrentRotation()
	{
		return m_Local ? transform.localRotation : transform.rotation;
	}

	private void Apply(Vector3 value)
	{
		if (m_Rotate && m_Local)
			transform.localRotation = Quaternion.Euler(value);
		else if (m_Rotate)
			transform.rotation = Quaternion.Euler(value);
		else if (m_Local)
			transform.localPosition = value;
		else
			transform.position = value;
	}

	/// <summary>Sends the named method to its target (this object by default); no receiver is no error.</summary>
	private void Callback(string key)
	{
		if (!m_Args.ContainsKey(key))
			return;
		GameObject target = m_Args.ContainsKey(key + "target") ? (GameObject)m_Args[key + "target"] : gameObject;
		object param = m_Args.ContainsKey(key + "params") ? m_Args[key + "params"] : null;
		foreach (MonoBehaviour receiver in target.GetComponents<MonoBehaviour>())
		{
			if (receiver != null)
				EngineHost.CallMethod(receiver, (string)m_Args[key], param);
		}
	}

	/// <summary>The end angle nearest to from that points the same way as to.</summary>
	private static float ShortWay(float from, float to)
	{
		float delta = ((to - from) % 360f + 540f) % 360f - 180f;
		return from + delta;
	}

	/// <summary>Penner's easing curves on t in [0, 1]; spring and punch fall back to linear.</summary>
	private static float Ease(EaseType type, float t)
	{
		string name = type.ToString();
		Func<float, float> curve;
		if (name.EndsWith("Quad")) curve = x => x * x;
		else if (name.EndsWith("Cubic")) curve = x => x * x * x;
		else if (name.EndsWith("Quart")) curve = x => x * x * x * x;
		else if (name.EndsWith("Quint")) curve = x => x * x * x * x * x;
		else if (name.EndsWith("Sine")) curve = x => 1f - Mathf.Cos(x * Mathf.PI / 2f);
		else if (name.EndsWith("Expo")) curve = x => x <= 0f ? 0f : (float)Math.Pow(2, 10 * (x - 1));
		else if (name.EndsWith("Circ")) curve = x => 1f - Mathf.Sqrt(1f - x * x);
		else if (name.EndsWith("Back")) curve = x => x * x * (2.70158f * x - 1.70158f);
		else if (name.EndsWith("Bounce")) curve = x => 1f - Bounce(1f - x);
		else if (name.EndsWith("Elastic")) curve = x => x <= 0f || x >= 1f ? x : -(float)Math.Pow(2, 10 * (x - 1)) * Mathf.Sin((x - 1.075f) * 2f * Mathf.PI / 0.3f);
		else return t;
		if (name.StartsWith("easeInOut"))
			return t < 0.5f ? curve(2f * t) / 2f : 1f - curve(2f - 2f * t) / 2f;
		if (name.StartsWith("easeOut"))
			return 1f - curve(1f - t);
		return curve(t);
	}

	private static float Bounce(float x)
	{
		if (x < 1f / 2.75f) return 7.5625f * x * x;
		if (x < 2f / 2.75f) { x -= 1.5f / 2.75f; return 7.5625f * x * x + 0.75f; }
		if (x < 2.5f / 2.75f) { x -= 2.25f / 2.75f; return 7.5625f * x * x + 0.9375f; }
		x -= 2.625f / 2.75f;
		return 7.5625f * x * x + 0.984375f;
	}
}
