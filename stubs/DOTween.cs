// Stand-in for DOTween (DG.Tweening): tweens, sequences, eases, delays, loops, ids and callbacks,
// played on the engine stand-in's frame loop. Only the calls the game makes.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public delegate void TweenCallback();
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T value);

	public enum Ease { Linear, InQuad, OutQuad, OutSine, OutBack, InBack }

	public abstract class Tween
	{
		public object id;
		internal UnityEngine.Object target;
		internal float delay, duration;
		internal int loops = 1, completedLoops;
		internal float position, waited;
		internal bool killed;
		internal Ease ease = Ease.OutQuad;
		internal TweenCallback onUpdate, onComplete;

		internal abstract void render(float time, float from);	// from: the time rendered last in this loop
		internal virtual void rewind() { }

		/// <summary>
		/// Does nothing in this stub: tweens run from creation, as with DOTween's default autoplay,
		/// and there is no pause to resume.
		/// </summary>
		public void Play() { }
		public void Kill()
		{
			killed = true;
			DOTween.tweens.Remove(this);
		}
		public void Complete(bool withCallbacks = false)
		{
			if (killed || loops == -1) return;
			render(duration, position);
			if (withCallbacks) onComplete?.Invoke();
			Kill();
		}
		public float Elapsed(bool includeLoops = true) { return (includeLoops ? completedLoops * duration : 0) + position; }

		// moves a top-level tween on by dt, through its delay and its loops
		internal void update(float dt)
		{
			if (target is UnityEngine.Object o && !o) { Kill(); return; }
			if (waited < delay) { waited += dt; if (waited < delay) return; dt = waited - delay; waited = delay; }
			float from = position, to = position + dt;
			while (to >= duration)
			{
				position = duration;
				render(duration, from);
				onUpdate?.Invoke();
				if (killed) return;
				completedLoops++;
				if (loops != -1 && completedLoops >= loops) { onComplete?.Invoke(); Kill(); return; }
				position = from = 0;
				if (duration <= 0) return;
				to -= duration;
				rewind();
			}
			position = to;
			render(to, from);
			onUpdate?.Invoke();
		}
	}

	public class Tweener : Tween
	{
		internal Func<Action<float>> startup;
		Action<float> apply;

		internal override void render(float time, float from)
		{
			if (target is UnityEngine.Object o && !o) return;
			if (apply == null) apply = startup();
			apply(duration <= 0 ? 1 : DOTween.evaluate(ease, time / duration));
		}
	}

	public class Sequence : Tween
	{
		class Item { public float at; public Tween tween; public TweenCallback callback; }
		List<Item> items = new List<Item>();

		public Sequence Append(Tween t)
		{
			DOTween.tweens.Remove(t);
			items.Add(new Item { at = duration, tween = t });
			duration += t.delay + t.duration;
			return this;
		}
		public Sequence AppendInterval(float interval) { duration += interval; return this; }
		public Sequence AppendCallback(TweenCallback callback) { items.Add(new Item { at = duration, callback = callback }); return this; }

		internal override void render(float time, float from)
		{
			foreach (Item item in items.ToArray())
			{
				if (killed) return;
				if (item.callback != null)
				{
					if (item.at <= time && (item.at > from || item.at == 0 && from == 0)) item.callback();
					continue;
				}
				Tween t = item.tween;
				float start = item.at + t.delay, end = start + t.duration;
				if (time < start || from >= end && end > 0) continue;
				t.position = Math.Min(time - start, t.duration);
				t.render(t.position, 0);
				t.onUpdate?.Invoke();
				if (time >= end && from < end) t.onComplete?.Invoke();
			}
		}
		internal override void rewind() { foreach (Item item in items) if (item.tween != null) item.tween.position = 0; }
	}

	public static class DOTween
	{
		internal static List<Tween> tweens = new List<Tween>();

		static DOTween() { Host.resetting += () => KillAll(); }

		/// <summary>
		/// An empty body here. Real DOTween sets itself up in Init, while this stub's static list
		/// needs no setup.
		/// </summary>
		public static void Init() { }

		public static Sequence Sequence() { return add(new Sequence()); }

		public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			return tween(null, duration, () => { float from = getter(); return p => setter(from + (endValue - from) * p); });
		}

		public static int Kill(object targetOrId)
		{
			int n = 0;
			foreach (Tween t in tweens.ToArray())
				if (Equals(t.id, targetOrId) || ReferenceEquals(t.target, targetOrId)) { t.Kill(); n++; }
			return n;
		}
		public static void KillAll() { foreach (Tween t in tweens.ToArray()) t.Kill(); }

		internal static Tweener tween(UnityEngine.Object target, float duration, Func<Action<float>> startup)
		{
			return add(new Tweener { target = target, duration = duration, startup = startup });
		}
		static T add<T>(T t) where T : Tween { tweens.Add(t); return t; }

		// safe mode: a tween whose callback fails (its objects destroyed) is killed and the error logged
		internal static void update(float dt)
		{
			foreach (Tween t in tweens.ToArray())
			{
				if (t.killed) continue;
				try { t.update(dt); }
				catch (Exception e) { Debug.Log("DOTween safe mode: tween killed after " + e.GetType().Name); t.Kill(); }
			}
		}

		internal static float evaluate(Ease ease, float t)
		{
			const float s = 1.70158f;
			switch (ease)
			{
				case Ease.Linear: return t;
				case Ease.InQuad: return t * t;
				case Ease.OutQuad: return -t * (t - 2);
				case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
				case Ease.InBack: return t * t * ((s + 1) * t - s);
				default: t -= 1; return t * t * ((s + 1) * t + s) + 1;	// OutBack
			}
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
		public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
		public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops; return t; }
		public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }
		public static T OnUpdate<T>(this T t, TweenCallback callback) where T : Tween { t.onUpdate = callback; return t; }
		public static T OnComplete<T>(this T t, TweenCallback callback) where T : Tween { t.onComplete = callback; return t; }
	}

	public static class ShortcutExtensions
	{
		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return DOTween.tween(target, duration, () => { Vector3 from = target.localScale; return p => target.localScale = Vector3.LerpUnclamped(from, endValue, p); });
		}
		public static Tweener DOScale(this Transform target, float endValue, float duration)
		{
			return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
		}
		public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
		{
			return DOTween.tween(target, duration, () => { Vector3 from = target.anchoredPosition; return p => target.anchoredPosition = Vector3.LerpUnclamped(from, endValue, p); });
		}
	}
}
