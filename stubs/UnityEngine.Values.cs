// Stand-in for Unity's value types and small static helpers (Vector2/3/4, Quaternion, Matrix4x4,
// Color, Color32, Rect, Mathf, Random, Debug, PlayerPrefs, JsonUtility, AnimationCurve, Keyframe,
// Gizmos). Written from Unity's documented behaviour; it holds only what the game's scripts and
// the other stand-ins call. Nothing here draws: Gizmos calls are no-ops, Debug goes to standard
// error, PlayerPrefs lives in memory only.

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	// ------------------------------------------------------------------------------------------
	// Vectors
	// ------------------------------------------------------------------------------------------

	[Serializable]
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y); } }

		/// <summary>Unit vector in the same direction; vectors shorter than 1e-5 give zero.</summary>
		public Vector2 normalized
		{
			get
			{
				float mag = magnitude;
				return mag > 1E-05f ? new Vector2(x / mag, y / mag) : new Vector2(0f, 0f);
			}
		}

		public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
		public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
		public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }

		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }
		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2})", x, y);
		}
	}

	[Serializable]
	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		/// <summary>z is 0.</summary>
		public Vector3(float x, float y)
		{
			this.x = x;
			this.y = y;
			this.z = 0f;
		}

		public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
		public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
		/// <summary>(0, 0, 1).</summary>
		public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }

		/// <summary>Component-wise product.</summary>
		public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator *(float d, Vector3 a) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
		}
	}

	[Serializable]
	public struct Vector4
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Vector4(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Vector4 zero { get { return new Vector4(0f, 0f, 0f, 0f); } }

		/// <summary>z and w are 0.</summary>
		public static implicit operator Vector4(Vector2 v) { return new Vector4(v.x, v.y, 0f, 0f); }

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2}, {3:F2})", x, y, z, w);
		}
	}

	// ------------------------------------------------------------------------------------------
	// Rotation and matrix
	// ------------------------------------------------------------------------------------------

	[Serializable]
	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		/// <summary>No rotation: (0, 0, 0, 1).</summary>
		public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

		/// <summary>
		/// Rotation of angle degrees around axis (which need not be unit length); a zero axis gives
		/// the identity rotation.
		/// </summary>
		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			float len = (float)Math.Sqrt(axis.x * axis.x + axis.y * axis.y + axis.z * axis.z);
			if (len < 1E-06f)
			{
				return new Quaternion(0f, 0f, 0f, 1f);
			}
			double half = angle * Mathf.Deg2Rad * 0.5;
			float s = (float)Math.Sin(half) / len;
			return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(half));
		}

		/// <summary>
		/// Spherical interpolation from a to b along the shorter arc, t clamped to [0, 1]; the
		/// result is normalised (a zero-length result becomes the identity).
		/// </summary>
		public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
		{
			t = Mathf.Clamp01(t);
			double dot = (double)a.x * b.x + (double)a.y * b.y + (double)a.z * b.z + (double)a.w * b.w;
			double bx = b.x, by = b.y, bz = b.z, bw = b.w;
			if (dot < 0.0)
			{
				dot = -dot;
				bx = -bx; by = -by; bz = -bz; bw = -bw;
			}
			double wa, wb;
			if (dot > 0.9995)
			{
				// Nearly the same rotation: a straight blend is accurate and avoids dividing by ~0.
				wa = 1.0 - t;
				wb = t;
			}
			else
			{
				double theta = Math.Acos(dot);
				double sinTheta = Math.Sin(theta);
				wa = Math.Sin((1.0 - t) * theta) / sinTheta;
				wb = Math.Sin(t * theta) / sinTheta;
			}
			double rx = wa * a.x + wb * bx;
			double ry = wa * a.y + wb * by;
			double rz = wa * a.z + wb * bz;
			double rw = wa * a.w + wb * bw;
			double mag = Math.Sqrt(rx * rx + ry * ry + rz * rz + rw * rw);
			if (mag < 1E-06 || double.IsNaN(mag))
			{
				return new Quaternion(0f, 0f, 0f, 1f);
			}
			return new Quaternion((float)(rx / mag), (float)(ry / mag), (float)(rz / mag), (float)(rw / mag));
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "({0:F5}, {1:F5}, {2:F5}, {3:F5})", x, y, z, w);
		}
	}

	/// <summary>
	/// 4x4 matrix, fields named m(row)(column). Only held here (Gizmos.matrix takes one).
	/// </summary>
	[Serializable]
	public struct Matrix4x4
	{
		public float m00, m10, m20, m30;
		public float m01, m11, m21, m31;
		public float m02, m12, m22, m32;
		public float m03, m13, m23, m33;

		public static Matrix4x4 identity
		{
			get
			{
				var m = new Matrix4x4();
				m.m00 = 1f; m.m11 = 1f; m.m22 = 1f; m.m33 = 1f;
				return m;
			}
		}
	}

	// ------------------------------------------------------------------------------------------
	// Colours
	// ------------------------------------------------------------------------------------------

	/// <summary>RGBA colour with float channels, normally 0..1.</summary>
	[Serializable]
	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		/// <summary>Alpha is 1.</summary>
		public Color(float r, float g, float b)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = 1f;
		}

		public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
		/// <summary>Transparent black (0, 0, 0, 0).</summary>
		public static Color clear { get { return new Color(0f, 0f, 0f, 0f); } }
		/// <summary>Unity's yellow is (1, 0.92, 0.016, 1), not pure (1, 1, 0).</summary>
		public static Color yellow { get { return new Color(1f, 0.921568632f, 0.0156862754f, 1f); } }
		public static Color cyan { get { return new Color(0f, 1f, 1f, 1f); } }

		/// <summary>Per-channel blend, t clamped to [0, 1].</summary>
		public static Color Lerp(Color a, Color b, float t)
		{
			t = Mathf.Clamp01(t);
			return new Color(
				a.r + (b.r - a.r) * t,
				a.g + (b.g - a.g) * t,
				a.b + (b.b - a.b) * t,
				a.a + (b.a - a.a) * t);
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
		}
	}

	/// <summary>RGBA colour with byte channels 0..255.</summary>
	[Serializable]
	public struct Color32
	{
		public byte r;
		public byte g;
		public byte b;
		public byte a;

		public Color32(byte r, byte g, byte b, byte a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		/// <summary>Each channel is clamped to [0, 1], scaled by 255 and rounded.</summary>
		public static implicit operator Color32(Color c)
		{
			return new Color32(ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a));
		}

		/// <summary>Each channel divided by 255.</summary>
		public static implicit operator Color(Color32 c)
		{
			return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
		}

		static byte ToByte(float f)
		{
			return (byte)Math.Round(Mathf.Clamp01(f) * 255f);
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "RGBA({0}, {1}, {2}, {3})", r, g, b, a);
		}
	}

	// ------------------------------------------------------------------------------------------
	// Rect
	// ------------------------------------------------------------------------------------------

	/// <summary>Axis-aligned rectangle: position (x, y) of its minimum corner, and its size.</summary>
	[Serializable]
	public struct Rect
	{
		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public float x { get; set; }
		public float y { get; set; }
		public float width { get; set; }
		public float height { get; set; }
		public float xMin { get { return x; } }
		public float yMin { get { return y; } }
		public float xMax { get { return x + width; } }
		public float yMax { get { return y + height; } }
	}

	// ------------------------------------------------------------------------------------------
	// Mathf
	// ------------------------------------------------------------------------------------------

	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		/// <summary>Degrees to radians: PI * 2 / 360.</summary>
		public const float Deg2Rad = (float)(Math.PI * 2.0 / 360.0);
		// Smallest positive float (Unity's Mathf.Epsilon); only Approximately uses it here.
		const float Epsilon = float.Epsilon;

		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Cos(float f) { return (float)Math.Cos(f); }
		public static float Tan(float f) { return (float)Math.Tan(f); }

		public static float Abs(float f) { return Math.Abs(f); }
		public static int Abs(int value) { return Math.Abs(value); }

		public static float Min(float a, float b) { return a < b ? a : b; }
		public static int Min(int a, int b) { return a < b ? a : b; }

		/// <summary>Smallest of the values; none gives 0.</summary>
		public static float Min(params float[] values)
		{
			if (values.Length == 0)
			{
				return 0f;
			}
			float m = values[0];
			for (int i = 1; i < values.Length; i++)
			{
				if (values[i] < m)
				{
					m = values[i];
				}
			}
			return m;
		}

		public static float Max(float a, float b) { return a > b ? a : b; }

		public static float Clamp(float value, float min, float max)
		{
			if (value < min)
			{
				value = min;
			}
			else if (value > max)
			{
				value = max;
			}
			return value;
		}

		public static int Clamp(int value, int min, int max)
		{
			if (value < min)
			{
				value = min;
			}
			else if (value > max)
			{
				value = max;
			}
			return value;
		}

		public static float Clamp01(float value)
		{
			if (value < 0f)
			{
				return 0f;
			}
			if (value > 1f)
			{
				return 1f;
			}
			return value;
		}

		public static int FloorToInt(float f) { return (int)Math.Floor(f); }

		/// <summary>Halves round to the even integer, so 2.5 gives 2 and 3.5 gives 4.</summary>
		public static int RoundToInt(float f) { return (int)Math.Round(f); }

		/// <summary>
		/// True when the two floats differ by less than a millionth of the larger magnitude (or by
		/// a few of the smallest floats, near zero).
		/// </summary>
		public static bool Approximately(float a, float b)
		{
			return Math.Abs(b - a) < Math.Max(1E-06f * Math.Max(Math.Abs(a), Math.Abs(b)), Epsilon * 8f);
		}
	}

	// ------------------------------------------------------------------------------------------
	// Random
	// ------------------------------------------------------------------------------------------

	/// <summary>Unity's global random generator; the scripts only name it (a using alias).</summary>
	public static class Random
	{
	}

	// ------------------------------------------------------------------------------------------
	// Debug
	// ------------------------------------------------------------------------------------------

	/// <summary>Console output; everything goes to standard error, one message per line.</summary>
	public static class Debug
	{
		public static void Log(object message) { Write(message); }
		public static void LogWarning(object message) { Write(message); }
		public static void LogError(object message) { Write(message); }

		static void Write(object message)
		{
			Console.Error.WriteLine(message == null ? "Null" : message.ToString());
		}
	}

	// ------------------------------------------------------------------------------------------
	// PlayerPrefs
	// ------------------------------------------------------------------------------------------

	/// <summary>
	/// Preferences by key, kept in memory for the life of the process (not written to disk).
	/// </summary>
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public static bool HasKey(string key)
		{
			lock (values)
			{
				return values.ContainsKey(key);
			}
		}

		public static void SetInt(string key, int value)
		{
			lock (values)
			{
				values[key] = value;
			}
		}

		/// <summary>The stored int, or 0 when the key is missing or holds another kind of value.</summary>
		public static int GetInt(string key)
		{
			return GetInt(key, 0);
		}

		public static int GetInt(string key, int defaultValue)
		{
			lock (values)
			{
				object v;
				if (values.TryGetValue(key, out v) && v is int)
				{
					return (int)v;
				}
				return defaultValue;
			}
		}
	}

	// ------------------------------------------------------------------------------------------
	// JsonUtility
	// ------------------------------------------------------------------------------------------

	/// <summary>
	/// JSON in Unity's serializer rules: instance fields that are public, in declaration order with
	/// base-class fields first; properties, static, readonly and [NonSerialized] fields are left
	/// out, as are fields of types Unity can't serialise (dictionaries, delegates, interfaces,
	/// classes without [Serializable]). Null strings and lists are written as "" and [].
	/// </summary>
	public static class JsonUtility
	{
		static readonly JsonSerializerSettings settings = new JsonSerializerSettings
		{
			ContractResolver = new UnityFieldContractResolver(),
			ObjectCreationHandling = ObjectCreationHandling.Replace,
			MissingMemberHandling = MissingMemberHandling.Ignore,
			DateParseHandling = DateParseHandling.None,
			ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
			TypeNameHandling = TypeNameHandling.None,
		};

		/// <summary>Pretty output puts each field on its own line, indented by four spaces.</summary>
		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null)
			{
				return "";
			}
			var serializer = JsonSerializer.Create(settings);
			var sw = new StringWriter(CultureInfo.InvariantCulture);
			sw.NewLine = "\n";
			using (var writer = new JsonTextWriter(sw))
			{
				if (prettyPrint)
				{
					writer.Formatting = Formatting.Indented;
					writer.Indentation = 4;
					writer.IndentChar = ' ';
				}
				else
				{
					writer.Formatting = Formatting.None;
				}
				serializer.Serialize(writer, obj, obj.GetType());
			}
			return sw.ToString();
		}

		/// <summary>
		/// Sets the fields of objectToOverwrite named in the JSON; fields the JSON lacks keep their
		/// values. Lists and arrays in the JSON replace the existing ones.
		/// </summary>
		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			if (objectToOverwrite == null)
			{
				throw new ArgumentNullException("objectToOverwrite");
			}
			if (string.IsNullOrEmpty(json))
			{
				return;
			}
			try
			{
				JsonConvert.PopulateObject(json, objectToOverwrite, settings);
			}
			catch (JsonException e)
			{
				throw new ArgumentException("JSON parse error: " + e.Message, e);
			}
		}

		sealed class UnityFieldContractResolver : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type objectType)
			{
				var chain = new List<Type>();
				for (Type t = objectType; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
				{
					chain.Insert(0, t);
				}
				var members = new List<MemberInfo>();
				foreach (Type t in chain)
				{
					if (!t.IsValueType && IsEngineNamespace(t))
					{
						// Engine classes (Object, Component, MonoBehaviour...) add no fields of their own.
						continue;
					}
					var fields = t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
					Array.Sort(fields, (a, b) => a.MetadataToken.CompareTo(b.MetadataToken));
					foreach (FieldInfo f in fields)
					{
						if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
						{
							continue;
						}
						if (!IsSerializableType(f.FieldType, 0))
						{
							continue;
						}
						members.Add(f);
					}
				}
				return members;
			}

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				JsonProperty property = base.CreateProperty(member, memberSerialization);
				property.Readable = true;
				property.Writable = true;
				property.Ignored = false;
				Type type = property.PropertyType;
				if (type == typeof(string) || type.IsArray || IsList(type))
				{
					property.ValueProvider = new EmptyForNullValueProvider(property.ValueProvider, type);
				}
				return property;
			}

			protected override JsonObjectContract CreateObjectContract(Type objectType)
			{
				JsonObjectContract contract = base.CreateObjectContract(objectType);
				// Unity fills only fields, whatever constructors the type has.
				if (contract.DefaultCreator == null && !objectType.IsAbstract)
				{
					contract.DefaultCreator = () => Activator.CreateInstance(objectType, true);
				}
				return contract;
			}

			static bool IsEngineNamespace(Type t)
			{
				string ns = t.Namespace;
				return ns != null && (ns == "UnityEngine" || ns.StartsWith("UnityEngine.", StringComparison.Ordinal));
			}

			static bool IsList(Type t)
			{
				return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
			}

			static bool IsSerializableType(Type t, int depth)
			{
				if (t.IsPrimitive || t.IsEnum || t == typeof(string))
				{
					return t != typeof(IntPtr) && t != typeof(UIntPtr);
				}
				if (t.IsArray)
				{
					// One-dimensional arrays of a serialisable element that is not itself a collection.
					Type e = t.GetElementType();
					return depth == 0 && t.GetArrayRank() == 1 && !e.IsArray && !IsList(e) && IsSerializableType(e, depth + 1);
				}
				if (IsList(t))
				{
					Type e = t.GetGenericArguments()[0];
					return depth == 0 && !e.IsArray && !IsList(e) && IsSerializableType(e, depth + 1);
				}
				if (t.IsInterface || t.IsAbstract || t.IsPointer || typeof(Delegate).IsAssignableFrom(t))
				{
					return false;
				}
				if (t.IsValueType && IsEngineNamespace(t))
				{
					return true;
				}
				if (t.IsGenericType && !t.IsValueType && typeof(IEnumerable).IsAssignableFrom(t))
				{
					return false;
				}
				return t.IsDefined(typeof(SerializableAttribute), false) && !IsEngineNamespace(t);
			}
		}

		sealed class EmptyForNullValueProvider : IValueProvider
		{
			readonly IValueProvider inner;
			readonly Type type;

			public EmptyForNullValueProvider(IValueProvider inner, Type type)
			{
				this.inner = inner;
				this.type = type;
			}

			public object GetValue(object target)
			{
				object v = inner.GetValue(target);
				if (v != null)
				{
					return v;
				}
				if (type == typeof(string))
				{
					return "";
				}
				if (type.IsArray)
				{
					return Array.CreateInstance(type.GetElementType(), 0);
				}
				return Activator.CreateInstance(type);
			}

			public void SetValue(object target, object value)
			{
				inner.SetValue(target, value);
			}
		}
	}

	// ------------------------------------------------------------------------------------------
	// AnimationCurve
	// ------------------------------------------------------------------------------------------

	/// <summary>One key of an AnimationCurve: its time and value.</summary>
	[Serializable]
	public struct Keyframe
	{
		public float time;
		public float value;

		public Keyframe(float time, float value)
		{
			this.time = time;
			this.value = value;
		}
	}

	/// <summary>Keys sorted by time. Nothing evaluates a curve: the scripts only pin its end keys.</summary>
	[Serializable]
	public class AnimationCurve
	{
		List<Keyframe> m_Keys = new List<Keyframe>();

		/// <summary>A copy of the keys.</summary>
		public Keyframe[] keys { get { return m_Keys.ToArray(); } }

		/// <summary>Adds a key in time order and returns its index, or -1 (nothing added) when a key
		/// already sits at that time.</summary>
		public int AddKey(float time, float value)
		{
			return Insert(new Keyframe(time, value));
		}

		/// <summary>Replaces the key at index and returns its new index. If another key already sits
		/// at key.time, the old key's time is kept.</summary>
		public int MoveKey(int index, Keyframe key)
		{
			if (m_Keys.Where((k, i) => i != index && k.time == key.time).Any())
			{
				key.time = m_Keys[index].time;
			}
			m_Keys.RemoveAt(index);
			return Insert(key);
		}

		int Insert(Keyframe key)
		{
			if (m_Keys.Any(k => k.time == key.time))
			{
				return -1;
			}
			int index = m_Keys.FindIndex(k => k.time > key.time);
			if (index < 0)
			{
				index = m_Keys.Count;
			}
			m_Keys.Insert(index, key);
			return index;
		}
	}

	// ------------------------------------------------------------------------------------------
	// Gizmos
	// ------------------------------------------------------------------------------------------

	/// <summary>Editor debug drawing. There is no renderer, so draws do nothing; state is kept.</summary>
	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

		public static void DrawLine(Vector3 from, Vector3 to)
		{
		}
	}
}
