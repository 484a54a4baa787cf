using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System;
using System.Text;
using Object = UnityEngine.Object;

public static class HelperFuncs
{
	private static readonly float RAY_LENGTH = 1000.0f;
	private static readonly int MAX_STRING_LENGTH = 50;

	public static float smoothstep(float min, float max, float input)
	{
		// The input is remapped from min..max to 0..1 and clamped there, so inputs below min give
		// 0 and above max give 1. Equal min and max divide by zero.
		var result = (input - min) / (max - min);
		result = Mathf.Clamp(result, 0.0f, 1.0f);
		return result * result * (3 - 2 * result);
	}

	public static float Smoothstep(this float input, float min, float max)
	{
		var result = (input - min) / (max - min);
		result = Mathf.Clamp(result, 0.0f, 1.0f);
		return result * result * (3 - 2 * result);
	}

	// Prints a given error and returns "assertResult". Prefix debug message with the type name for searching.
	public static bool Assert(this MonoBehaviour behaviour, bool assertResult, string errorMessage)
	{
		if (!assertResult)
		{
			Debug.LogError("(" + behaviour.GetType() + ") - AssertError: " + errorMessage + "!", behaviour.gameObject);

		}
		return assertResult;
	}

	public static bool IsColliding(this BoxCollider coll, float xPos)
	{
		return xPos > coll.transform.position.x + coll.center.x - coll.size.x * 0.5f * coll.transform.lossyScale.x
				&& xPos < coll.transform.position.x + coll.center.x + coll.size.x * 0.5f * coll.transform.lossyScale.x;
	}

	public static ClickableObject FindSkipButton()
	{
		// Names are tried in this order and the first one that exists and has a ClickableObject
		// wins; a found object without that component is passed over.
		string[] possibleSkipButtons = new string[] { "epilog_wall_click_next", "skip_button", "skip_button_summary", "epilog_skip_button", "epilog_skip_button_full_game" };
		GameObject skipButtonGameObject = null;
		ClickableObject skipButton = null;

		foreach (string possibleSkipButton in possibleSkipButtons)
		{
			skipButtonGameObject = GameObject.Find(possibleSkipButton);
			if (skipButtonGameObject)
			{
				skipButton = skipButtonGameObject.GetComponent<ClickableObject>();
				if (skipButton)
				{
					break;
				}
			}
		}

		return skipButton;
	}

	public static ClickableObject FindClickableObject(Vector2 screenPosition)
	{
		if (!Camera.main)
		{
			return null;
		}

		Ray ray = Camera.main.ScreenPointToRay(screenPosition);
		// RaycastAll gives no guaranteed order, so the hits are sorted nearest first and, when
		// several matches overlap, the nearest is returned.
		RaycastHit[] hits = Physics.RaycastAll(ray, RAY_LENGTH);
		Array.Sort(hits, (a, b) => a.distance.CompareTo(b.distance));
		foreach (RaycastHit hit in hits)
		{
			GameObject go = hit.collider.gameObject;
			if (go != null)
			{
				// Clickable objects (InventoryItem, Clickable)
				ClickableObject clickable = go.GetComponent<ClickableObject>();
				// Walls are skipped so the ray can reach objects behind them. Inventory items are
				// returned regardless of game time, other clickables only when IsInCurrentGameTime
				// holds.
				if (clickable != null && clickable.GetType() != typeof(ClickableWall))
				{
					if (clickable.GetType() == typeof(InventoryItem)
							|| clickable.IsInCurrentGameTime)		
					{
						return clickable;
					}
				}					
			}
		}
		
		return null;
	}

	public static GameObject FindObjectWithTag(Vector2 screenPosition, string tagToFind)
	{
		if (!Camera.main)
		{
			return null;
		}

		Ray ray = Camera.main.ScreenPointToRay(screenPosition);
		RaycastHit[] hits = Physics.RaycastAll(ray, RAY_LENGTH);
		foreach (RaycastHit hit in hits)
		{
			GameObject go = hit.collider.gameObject;
			if (go != null)
			{
				if (go.tag == tagToFind)
				{
					return go;
				}
			}
		}

		return null;
	}

	public static string UppercaseFirst(this string s)
	{
		// Check for empty string.
		if (string.IsNullOrEmpty(s))
		{
			return string.Empty;
		}
		// Return char and concat substring.
		return char.ToUpper(s[0]) + s.Substring(1);
	}
	
	public static string LineSplit(this string s, int maxWidth)
	{
		// Greedy wrap by character count: after maxWidth chars, step back to the last space on the
		// current line and insert a newline after it, then jump maxWidth+1 ahead to count past the
		// inserted newline. A word longer than maxWidth has no space on its line, so the break goes
		// after that word instead, and the word keeps a line of its own.
		for (int i = maxWidth, lineStart = 0; i < s.Length; i += maxWidth + 1)
		{
			int space = s.LastIndexOf(' ', i);
			i = space >= lineStart ? space : s.IndexOf(' ', i);
			if (i < 0)
				break;
			s = s.Insert(i+1, "\n");
			lineStart = i + 2;
		}
		return s;
	}

	public static string LineSplit(this string text, TextMesh meshToCompareWith, float maxLineWidth)
	{
		int lines = 0;
		return LineSplit(text, meshToCompareWith, maxLineWidth, out lines);
	}

	public static string LineSplit(this string text, TextMesh meshToCompareWith, float maxLineWidth, out int lines)
	{
		// Empty text yields zero lines; any other text counts as at least one line, and the result
		// always ends in a trailing space.
		if (text == string.Empty)
		{
			lines = 0;
			return string.Empty;
		}

		string sText = string.Empty;
		float lineWidth = 0;
		float wordWidth = 0;
		int nLines = 1;

		string[] words = text.Split(' ');
		for(int i = 0; i < words.Length; i++)
		{
			string word = words[i];
			
			// get width of word
			for(int j = 0; j < word.Length; j++)
			{
				char c = word[j];
				wordWidth += GetWidthOfChar(meshToCompareWith, c);
			}

			// Only the width of whole words is compared; the trailing space added after each word
			// is not counted, and a single word wider than maxLineWidth still gets its own line
			// rather than being broken.
			if (lineWidth + wordWidth > maxLineWidth)
			{
				sText += "\n"; // start new line
				nLines++;
				lineWidth = 0; // reset line width
			}

			// add word
			sText += words[i] + " ";

			lineWidth += wordWidth;
			wordWidth = 0;
		}

		lines = nLines;
		return sText;
	}
	

	public static float GetWidthOfChar(TextMesh meshToCompareWith, char ch)
	{
		CharacterInfo info = new CharacterInfo();
		meshToCompareWith.font.GetCharacterInfo(ch, out info, meshToCompareWith.fontSize);
		return info.advance;
	}

	public static Vector2 Area(this TextMesh textmesh)
	{
		if (!textmesh || !textmesh.transform)
		{
			return Vector2.zero;
		}

		// Renderer bounds are world-axis aligned, so the rotation is reset to identity while
		// measuring and restored afterwards; otherwise a rotated mesh would report its enlarged
		// bounding box.
		Quaternion tempRot = textmesh.transform.rotation;
		textmesh.transform.rotation = Quaternion.identity;
		Vector2 size = new Vector2(textmesh.GetComponent<Renderer>().bounds.size.x, textmesh.GetComponent<Renderer>().bounds.size.y);
		textmesh.transform.rotation = tempRot;
		return size;
	}

	public static List<T> EnumToList<T>()
	{
		Type enumType = typeof(T);

		// Can't use type constraints on value types, so have to do check like this
		if (enumType.BaseType != typeof(System.Enum))
			throw new ArgumentException("T must be of type System.Enum");

		Array enumValArray = Enum.GetValues(enumType);
		List<T> enumValList = new List<T>(enumValArray.Length);

		// Casting each value to int throws for enums whose underlying type is not int-compatible.
		foreach (int val in enumValArray)
		{
			enumValList.Add((T)Enum.Parse(enumType, val.ToString()));
		}

		return enumValList;
	}

	// remove initialString from start of string
	public static string TrimStart(this string str, string sStartValue)
	{
		if (str.StartsWith(sStartValue))
		{
			str = str.Remove(0, sStartValue.Length);
		}

		return str;
	}

	// remove initialString from end of string
	public static string TrimEnd(this string str, string sEndValue)
	{
		if (str.EndsWith(sEndValue))
		{
			str = str.Remove(str.Length - sEndValue.Length, sEndValue.Length);
		}

		return str;
	}

	public static string StripPunctuation(this string s)
	{
		StringBuilder sb = new StringBuilder();
		foreach (char c in s)
		{
			if (!char.IsPunctuation(c))
			{
				sb.Append(c);
			}
		}

		return sb.ToString();
	}

	public static string CleanAudioFilenameString(string s)
	{
		string result = s;
		// Characters to remove: whitespace, punctuation
		// Note - replace underscore (_) with empty string to create continuous string
		string patternPunctuation = @"[()[\]{}!""#$%&'*+,/:;<=>?@\^_`{|}~-]";
		string patternWhitespace = @"[\s+]";

		try
		{
			result = Regex.Replace(result, patternPunctuation, string.Empty);
			// The class matches a single whitespace character or a literal '+', and each one
			// becomes one space; runs of whitespace are not collapsed.
			result = Regex.Replace(result, patternWhitespace, " ");
			// Keeps at most MAX_STRING_LENGTH characters, so 80 characters become 50 and shorter
			// strings stay whole.
			result = result.Substring(0, result.Length > MAX_STRING_LENGTH ? MAX_STRING_LENGTH : result.Length);
			result = result.ToLower();
		}
		catch
		{
			Debug.LogError("Unable to clean string: \"" + s + "\"");
		}
		
		return result;
	}

	public static string CleanString(this string s)
	{
		// Characters to remove: punctuation
		
		string patternPunctuation = @"[()[\]{}!""#$%&'*+,./:;<=>?@\^_`{|}~-]";
		
		try
		{
			return Regex.Replace(s, patternPunctuation, string.Empty);
		}
		catch
		{
			return s;
		}

	}
	
	// This function returns a string, calls the supplied delegate if it's valid, and returns BOTH arguments: a bool for success and the string result
	public static IEnumerator DownloadStringRoutine(string url, Action<bool, string> doneCallback)
	{
		// With a null callback nothing is downloaded and the routine ends at once.
		if (doneCallback != null)
		{
			WWW www = new WWW(url);
			yield return www;
			var success = www.error == null;
			var resultString = success ? www.text : null;
			www.Dispose();
			doneCallback(success, resultString);
		}
	}

	// This function returns a texture, calls the supplied delegate if it's valid, and returns BOTH arguments: a bool for success and the returned Texture2D
	public static IEnumerator DownloadTextureRoutine(string url, Action<bool, Texture2D> doneCallback)
	{
		if (doneCallback != null) {
			WWW www = new WWW(url);
			yield return www;
			var success = www.error == null;
			var texture = success ? www.texture : null;
			www.Dispose();
			doneCallback (success, texture);
		} 
	}
	
}
