using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Sprites;
using TMPro;
using System;

public static class CommonUtils {
	/// <summary>
	/// Color is a struct, so the caller's value is untouched and a changed copy is returned.
	/// </summary>
	public static Color ChangeAlpha(this Color color, float alpha) {
		color.a = alpha;
		return color;
	}

	// Get the dimensions of the given sprite, accounting for rendermode, trim, and its pivot.
	// The bounding box is returned as min/max: (minX, minY, maxX, maxY).
	public static Vector4 GetSpriteDimensions(Sprite sprite) {
		// Get size of sprite asset
		Vector2 spriteSize = new Vector2(sprite.rect.width, sprite.rect.height);

		// Rect pivot assumes the bottom left is 0,0 so divide by width and height from sprite asset
		Vector2 spritePivot = new Vector2(sprite.pivot.x / spriteSize.x, sprite.pivot.y / spriteSize.y);

		// Padding unpacks our sprite borders from the transparent texture we created
		Vector4 padding = DataUtility.GetPadding(sprite);

		// Example: a 100x100 rect, pivot at (50,50), left padding 10 and no other padding gives
		// (-40,-50,50,50).
		return new Vector4(
			(-spriteSize.x * spritePivot.x) + (padding.x),
			(-spriteSize.y * spritePivot.y) + (padding.y),
			(-spriteSize.x * spritePivot.x) + (spriteSize.x - padding.z),
			(-spriteSize.y * spritePivot.y) + (spriteSize.y - padding.w)
		);
	}

	/// <summary>
	/// Same bounds as above, scaled per axis and then offset by position; position.z is ignored.
	/// </summary>
	public static Vector4 GetSpriteDimensions(Sprite sprite, Vector3 position, Vector2 scale) {
		Vector2 spriteSize = new Vector2(sprite.rect.width, sprite.rect.height);
		Vector2 spritePivot = new Vector2(sprite.pivot.x / spriteSize.x, sprite.pivot.y / spriteSize.y);
		Vector4 padding = UnityEngine.Sprites.DataUtility.GetPadding(sprite);

		Vector4 spriteDimensions = new Vector4(
			(-spriteSize.x * spritePivot.x) + (padding.x),
			(-spriteSize.y * spritePivot.y) + (padding.y),
			(-spriteSize.x * spritePivot.x) + (spriteSize.x - padding.z),
			(-spriteSize.y * spritePivot.y) + (spriteSize.y - padding.w)
		);

		return new Vector4(
			position.x + scale.x * spriteDimensions.x,
			position.y + scale.y * spriteDimensions.y,
			position.x + scale.x * spriteDimensions.z,
			position.y + scale.y * spriteDimensions.w
		);
	}

	/// <summary>
	/// vertIndex must equal the number of vertices already in vh; it advances by 4. Corner order is
	/// bottom-left, top-left, top-right, bottom-right.
	/// </summary>
	public static void DrawSpriteVerts(VertexHelper vh, ref int vertIndex, Sprite sprite, Color32 col32,
				 Vector3 position, Vector2 scale)
	{
		Vector4 spriteDimensions = GetSpriteDimensions(sprite, position, scale);
		Vector4 uvDimensions = DataUtility.GetOuterUV(sprite);

		vh.AddVert(new Vector3(spriteDimensions.x, spriteDimensions.y), col32, new Vector2(uvDimensions.x, uvDimensions.y));
		vh.AddVert(new Vector3(spriteDimensions.x, spriteDimensions.w), col32, new Vector2(uvDimensions.x, uvDimensions.w));
		vh.AddVert(new Vector3(spriteDimensions.z, spriteDimensions.w), col32, new Vector2(uvDimensions.z, uvDimensions.w));
		vh.AddVert(new Vector3(spriteDimensions.z, spriteDimensions.y), col32, new Vector2(uvDimensions.z, uvDimensions.y));

		vh.AddTriangle(vertIndex, vertIndex + 1, vertIndex + 2);
		vh.AddTriangle(vertIndex + 2, vertIndex + 3, vertIndex);

		vertIndex += 4;
	}

	// re-use these so we don't allocate a new one each time we paint a letter
	static UIVertex[] QUAD_VERTS = new UIVertex[4];

	/// <summary>
	/// Every call overwrites all four entries of the shared buffer before handing it to vh.
	/// </summary>
	public static void DrawSpriteQuad(VertexHelper vh, Sprite sprite, Color32 col32, Vector3 position, Vector2 scale) {
		Vector4 spriteDimensions = GetSpriteDimensions(sprite, position, scale);
		Vector4 uvDimensions = DataUtility.GetOuterUV(sprite);

		QUAD_VERTS[0].color = QUAD_VERTS[1].color = QUAD_VERTS[2].color = QUAD_VERTS[3].color = col32;

		QUAD_VERTS[0].position = new Vector3(spriteDimensions.x, spriteDimensions.y, 0);
		QUAD_VERTS[0].uv0 = new Vector2(uvDimensions.x, uvDimensions.y);

		QUAD_VERTS[1].position = new Vector3(spriteDimensions.x, spriteDimensions.w, 0);
		QUAD_VERTS[1].uv0 = new Vector2(uvDimensions.x, uvDimensions.w);

		QUAD_VERTS[2].position = new Vector3(spriteDimensions.z, spriteDimensions.w, 0);
		QUAD_VERTS[2].uv0 = new Vector2(uvDimensions.z, uvDimensions.w);

		QUAD_VERTS[3].position = new Vector3(spriteDimensions.z, spriteDimensions.y, 0);
		QUAD_VERTS[3].uv0 = new Vector2(uvDimensions.z, uvDimensions.y);

		vh.AddUIVertexQuad(QUAD_VERTS);
	}

	public static void SetColor(this Graphic graphic, Color color) {
		graphic.color = color;
		TextMeshProUGUI tmpGraphic = graphic as TextMeshProUGUI;
		if (tmpGraphic != null) {
			tmpGraphic.color = color;
		}
	}

	public static Color GetColor(this Graphic graphic) {
		TextMeshProUGUI tmpGraphic = graphic as TextMeshProUGUI;
		if (tmpGraphic != null) {
			return tmpGraphic.color;
		} else {
			return graphic.color;
		}
	}

	/// <summary>
	/// Examples: 0 gives 1, 999 gives 3, 1000 gives 4.
	/// </summary>
	public static int GetNumDigits(double input) {
		if (input == 0) {
			return 1;
		}
		return (int)Math.Floor(Math.Log10(input)) + 1;
	}

	/// <summary>
	/// The index is the number of thousands divided off; the last entry covers everything past the
	/// others.
	/// </summary>
	public static string[] bigNumberSuffixes = new string[] { "", "K", "M", "B", "T", "U", "V", "W", "X", "Y", "Z", "??", };

	// format a number to use letters for thousands, millions, etc.
	// user can set the max number of digits they want to see at most.
	// example: 102,809 -> 102.8K
	public static string FormatNumber(double value, int maxDigits = 3, bool includeDecimal = true) {
		int numDigits = GetNumDigits(value);

		// Each digit of maxDigits above 3 keeps three more digits before a suffix is used.
		int numDigitsAfterFirstDigit = maxDigits - 3;

		// This is written out the long way for clarity, it could be condensed into fewer statements.
		int numThousands = (numDigits - 1 - numDigitsAfterFirstDigit) / 3;
		int thousandsIndex = Math.Max(0, numThousands);

		if (thousandsIndex > 0) {
			// Past the last suffix the value is still divided by the full power of 1000, so the
			// mantissa grows beside "??".
			int bigNumberIndex = Mathf.Clamp(thousandsIndex, 0, bigNumberSuffixes.Length - 1);
			value /= Math.Pow(1000, thousandsIndex);
			if (includeDecimal) {
				// Floors instead of rounding, so 102.89K shows as 102.8K and never rounds up to
				// the next unit.
				value = Math.Floor(value * 10) / 10;
				return value.ToString("0.0") + bigNumberSuffixes[bigNumberIndex];
			} else {
				return value.ToString("0") + bigNumberSuffixes[bigNumberIndex];
			}
		}

		// ToString rounds here, while the suffixed branch floors.
		return value.ToString("0");
	}

	/// <summary>
	/// Ticks are 100ns units, and negative spans clamp to 0. Examples: 45 s gives "45s", 90 s gives
	/// "1m 30s", 100000 s gives "27h 46m", 200000 s gives "2d 7h". Exactly 60 s shows "60s" because
	/// the checks are strict.
	/// </summary>
	public static string FormatTime(long ticks, bool shouldIncludeSubTime) {
		long seconds = ticks / TimeSpan.TicksPerSecond;
		seconds = Math.Max(0, seconds);
		long val = seconds;
		string digitIdentifier = "s";
		// -1 means no smaller unit, so a span under a minute shows only seconds.
		long subval = -1;
		string subDigitIdentifier = "";
		if (val > 1.25 * 24 * 3600) {
			subval = (val % (24 * 3600)) / 3600; //Hours
			subDigitIdentifier = "h";
			val = val / (24 * 3600); //Days
			digitIdentifier = "d";
		} else if (val > 3600) {
			subval = (val % 3600) / 60; //Minutes
			subDigitIdentifier = "m";
			val = val / 3600; //Hours
			digitIdentifier = "h";
		} else if (val > 60) {
			subval = val % 60; //Seconds
			subDigitIdentifier = "s";
			val = val / 60; //Minutes
			digitIdentifier = "m";
		}

		if (subval != -1 && shouldIncludeSubTime) {
			return val + digitIdentifier + " " + subval + subDigitIdentifier;
		} else {
			return val + digitIdentifier;
		}
	}

	public static string GetTicksAsDateString(long ticks) {
		// Input is taken as UTC ticks, shifted by the current local offset rather than the offset
		// on that date.
		ticks -= DateTime.UtcNow.Ticks - DateTime.Now.Ticks; //Locale adjust
		// Month name and AM/PM follow the current culture.
		return (new DateTime(ticks)).ToString("MMM d, h:mmtt");
	}

	/// <summary>
	/// Only 0 to 20 have names; everything else gives "unknown".
	/// </summary>
	public static string GetNameForInt(int theInt) {
		if (theInt == 0) {
			return "zero";
		} else if (theInt == 1) {
			return "one";
		} else if (theInt == 2) {
			return "two";
		} else if (theInt == 3) {
			return "three";
		} else if (theInt == 4) {
			return "four";
		} else if (theInt == 5) {
			return "five";
		} else if (theInt == 6) {
			return "six";
		} else if (theInt == 7) {
			return "seven";
		} else if (theInt == 8) {
			return "eight";
		} else if (theInt == 9) {
			return "nine";
		} else if (theInt == 10) {
			return "ten";
		} else if (theInt == 11) {
			return "eleven";
		} else if (theInt == 12) {
			return "twelve";
		} else if (theInt == 13) {
			return "thirteen";
		} else if (theInt == 14) {
			return "fourteen";
		} else if (theInt == 15) {
			return "fifteen";
		} else if (theInt == 16) {
			return "sixteen";
		} else if (theInt == 17) {
			return "seventeen";
		} else if (theInt == 18) {
			return "eighteen";
		} else if (theInt == 19) {
			return "nineteen";
		} else if (theInt == 20) {
			return "twenty";
		}
		return "unknown";
	}

	/// <summary>
	/// Groups from the right in threes, for example "1234567" becomes "1,234,567". Three characters
	/// or fewer come back unchanged.
	/// </summary>
	public static string Commafy(string input) {
		string output = "";

		while (input.Length > 3) {
			output = "," + input.Substring(input.Length - 3, 3) + output;
			input = input.Substring(0, input.Length - 3);
		}
		output = input + output;

		return output;
	}

	// Treat start time as 0.0, and end time as 1.0, and with start and end values.
	// Keep in mind this only has an effect if you set up the end keys far from the start and end times.
	public static void RestrictCurveTimeAndValue(AnimationCurve curve, float startValue = 0, float endValue = 1) {
		while (curve.keys.Length < 2) {
			curve.AddKey(curve.keys.Length == 0 ? 0 : curve.keys[0].time + 1, 0);
		}

		// Lock in start key.
		Keyframe startKey = curve.keys[0];
		startKey.time = 0.0f;
		startKey.value = startValue;
		curve.MoveKey(0, startKey);

		// Lock in end key.
		Keyframe endKey = curve.keys[curve.keys.Length - 1];
		endKey.time = 1.0f;
		endKey.value = endValue;
		curve.MoveKey(curve.keys.Length - 1, endKey);
	}

	// Abide by the curve start time and end time, but value can range anywhere.
	public static void RestrictCurveTime(AnimationCurve curve) {
		while (curve.keys.Length < 2) {
			curve.AddKey(curve.keys.Length == 0 ? 0 : curve.keys[0].time + 1, 0);
		}

		// Lock in start key.
		Keyframe startKey = curve.keys[0];
		startKey.time = 0.0f;
		curve.MoveKey(0, startKey);

		// Lock in end key.
		Keyframe endKey = curve.keys[curve.keys.Length - 1];
		endKey.time = 1.0f;
		curve.MoveKey(curve.keys.Length - 1, endKey);
	}
}
