/*
 * Builds word tries from comma- or newline-separated text assets and uses them to check nicknames
 * and filter chat. InitializeAsync loads each list once per key, adding words in time-sliced
 * batches, then finalizes the trie and caches it in a shared table. The nickname and chat checks
 * drive that coroutine inside a loading scope before reading the table, so the entry exists by the
 * time they query it. Chat text is filtered by the English list first and then by the current
 * language's list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using DraveLio;
using UnityEngine;

public static class FilteringManager
{
	private static readonly char separator = ',';

	/// <summary>
	/// Entries are added only after a trie is complete, so a second load of the same key started
	/// meanwhile builds its own copy instead of reading a half-built one.
	/// </summary>
	private static Dictionary<string, Filtering.Trie> table = new Dictionary<string, Filtering.Trie>();

	public static IEnumerator InitializeAsync(string _key, bool _isHeader)
	{
		table.TryGetValue(_key, out var _trie);
		if (_trie != null)
		{
			yield break;
		}
		string text = ResourceManager.Load<TextAsset>(string.Format("string/{0}", _key)).text;
		if (text == null)
		{
			text = string.Empty;
		}
		if (_isHeader)
		{
			// For CRLF or LF-only text, cutting through the first \r and then the first \n removes
			// exactly the header line.
			int num = text.IndexOf('\r');
			if (num >= 0)
			{
				text = text.Remove(0, num + 1);
			}
			num = text.IndexOf('\n');
			if (num >= 0)
			{
				text = text.Remove(0, num + 1);
			}
		}
		string[] _wordList = text.Split(new char[3] { separator, '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
		int _length = _wordList.Length;
		_trie = new Filtering.Trie();
		using (DisableCameraEventScope.Lock())
		{
			float num2 = Time.realtimeSinceStartup;
			for (int i = 0; i < _length; i++)
			{
				_trie.AddWord(_wordList[i].Trim());
				// Yields to the next frame once a batch has run over about 33 ms of real time,
				// spreading large lists across frames.
				if (Time.realtimeSinceStartup - num2 > 1f / 30f)
				{
					yield return null;
					num2 = Time.realtimeSinceStartup;
				}
			}
		}
		yield return null;
		// UpdateFailure runs after every word is added and before the trie is placed in the table.
		_trie.UpdateFailure();
		table[_key] = _trie;
	}

	public static Coroutine CheckNick(MonoBehaviour _target, string _text, Action<bool> _onCallback)
	{
		return _target.StartCoroutine(CheckNickAsync(_text, _onCallback));
	}

	private static IEnumerator CheckNickAsync(string _text, Action<bool> _onCallback)
	{
		string text = "Profanity/id.csv";
		IEnumerator enumerator = InitializeAsync(text, _isHeader: true);
		using (Loading.LoadingScope.Lock())
		{
			while (enumerator.MoveNext())
			{
				yield return null;
			}
		}
		if (_onCallback != null)
		{
			// The callback receives true when the text contains any standalone Hangul consonant or
			// vowel jamo, or when the trie's Contains reports a match.
			_onCallback(Regex.IsMatch(_text, "[ㄱ-ㅎㅏ-ㅣ]") || table[text].Contains(_text));
		}
	}

	public static Coroutine CheckChat(MonoBehaviour _target, string _text, Action<string> _onCallback)
	{
		return _target.StartCoroutine(CheckChatAsync(_text, _onCallback));
	}

	/// <summary>
	/// Runs the chat coroutine to completion on the spot, ignoring its yields, and the callback
	/// writes the filtered text back into _text before it is returned. An uncached list is
	/// therefore built within this call.
	/// </summary>
	public static string CheckChat(string _text)
	{
		IEnumerator enumerator = CheckChatAsync(_text, delegate(string _output)
		{
			_text = _output;
		});
		do
		{
		}
		while (enumerator.MoveNext());
		return _text;
	}

	private static IEnumerator CheckChatAsync(string _text, Action<string> _onCallback)
	{
		// The English list is always applied; the local list is added on top only when the
		// language differs, so neither is run twice.
		string text = string.Format("Banwords/{0}.csv", StringTable.GetLanguageCode(Language.English));
		IEnumerator enumerator = InitializeAsync(text, _isHeader: false);
		using (Loading.LoadingScope.Lock())
		{
			while (enumerator.MoveNext())
			{
				yield return null;
			}
		}
		_text = table[text].Filter1(_text);
		if (DraveLioDK.Language != Language.English)
		{
			text = string.Format("Banwords/{0}.csv", StringTable.GetLanguageCode(DraveLioDK.Language));
			enumerator = InitializeAsync(text, _isHeader: false);
			using (Loading.LoadingScope.Lock())
			{
				while (enumerator.MoveNext())
				{
					yield return null;
				}
			}
			_text = table[text].Filter1(_text);
		}
		if (_onCallback != null)
		{
			_onCallback(_text);
		}
	}
}
