/*
 * Expands #key# tokens in text using layered lookup tables. The per-call volatile and instance
 * maps come first, then replacements set at runtime and saved, then global defaults from
 * GlobalData. Runtime replacements are kept both in the save game's list and in a map keyed by
 * source text, and ApplySaveGameData refills that map from loaded records.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Text.RegularExpressions;

public class ReplacementState
{
    private Dictionary<string, string> m_GlobalReplacementMap = new Dictionary<string, string>();
    private Dictionary<string, SaveReplacement> m_SaveReplacementMap = new Dictionary<string, SaveReplacement>();

    public ReplacementState()
    {
    }

    public void SetGlobalData(GlobalData _data)
    {
        if (_data != null)
        {
            Replacement[] replacement_list = _data.GetReplacementList();

            foreach (Replacement replacement in replacement_list)
            {
                // A later entry with the same m_From overwrites an earlier one.
                m_GlobalReplacementMap[replacement.m_From] = replacement.m_To;
            }
        }
    }

    public void SetReplacement(string _from, string _to, bool _volatile = false)
    {
        SaveReplacement replacement;
        // An existing key is not appended to the save game list again; its record's value and
        // volatile flag are overwritten instead.
        if (m_SaveReplacementMap.TryGetValue(_from, out replacement))
        {
            replacement.m_Value = _to;
            replacement.m_Volatile = _volatile;
        }
        else
        {
            replacement = new SaveReplacement();
            replacement.m_Key = _from;
            replacement.m_Value = _to;
            replacement.m_Volatile = _volatile;

            SaveGame save_game = SaveGameManager.GetSaveGameInstance();
            save_game.m_ReplacementState.Add(replacement);
            m_SaveReplacementMap[_from] = replacement;
        }
    }

    public string ApplyReplacements(string _input, Dictionary<string, string> _instance_map, Dictionary<string, string> _volatile_map, List<SaveVolatile> _volatile_list)
    {
        // A key is one or more characters that are neither whitespace nor '#', so '#a b#' and '##'
        // stay as literal text.
        Regex key_regex = new Regex(@"#(?<key>[^\s#]+)#");
        MatchCollection key_matches = key_regex.Matches(_input);

        string output = string.Empty;
        int last_index = 0;
        foreach (Match m in key_matches)
        {
            // Copies the plain text between the end of the previous match and the start of this
            // one.
            output += _input.Substring(last_index, Mathf.Max(m.Index - last_index, 0));

            string replace_key = m.Groups["key"].Value;

            bool is_volatile;
            string replacement = FindReplacement(replace_key, _instance_map, _volatile_map, out is_volatile);

            // Only saved replacements can report volatile, and the resolved key and value are
            // recorded only when a list is passed.
            if (_volatile_list != null && is_volatile)
            {
                SaveVolatile volatile_data = new SaveVolatile();
                volatile_data.m_Key = replace_key;
                volatile_data.m_Value = replacement;
                _volatile_list.Add(volatile_data);
            }
            output += replacement;

            last_index = m.Index + m.Length;
        }

        // Appends the tail after the last match. For example, "Hi #name#!" with name mapped to Ann
        // gives "Hi " + "Ann" + "!".
        output += _input.Substring(last_index, Mathf.Max(_input.Length - last_index, 0));

        return output;
    }

    /// <summary>
    /// Lookup order is the volatile map, then the instance map, then saved replacements, then
    /// globals. An unmatched key is returned bare, so "#x#" with no entry becomes "x".
    /// </summary>
    private string FindReplacement(string _key, Dictionary<string, string> _instance_map, Dictionary<string, string> _volatile_map, out bool _volatile)
    {
        _volatile = false;
        string out_value;
        if(_volatile_map != null && _volatile_map.TryGetValue(_key, out out_value))
        {
            return out_value;
        }

        if(_instance_map != null && _instance_map.TryGetValue(_key, out out_value))
        {
            return out_value;
        }

        SaveReplacement save_replacement;
        if(m_SaveReplacementMap.TryGetValue(_key, out save_replacement))
        {
            _volatile = save_replacement.m_Volatile;
            return save_replacement.m_Value;
        }

        string global_value;
        if(m_GlobalReplacementMap.TryGetValue(_key, out global_value))
        {
            return global_value;
        }

        return _key;
    }

    public void ApplySaveGameData(List<SaveReplacement> _save_list)
    {
        // Adds to the existing map without clearing it, so a loaded key replaces any record
        // already held for it.
        foreach (var save in _save_list)
        {
            m_SaveReplacementMap[save.m_Key] = save;
        }
    }
}
