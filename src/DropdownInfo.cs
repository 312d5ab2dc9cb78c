/*
 * Dropdown state stored as parameter content: the selected index plus the option texts. The
 * constructors keep the index valid: -1 when there are no options, otherwise an out-of-range index
 * becomes 0; e.g. index 4 with three options becomes 0, and index -3 with two options also becomes
 * 0.
 */
using System.Collections.Generic;
using UnityEngine;

public class DropdownInfo
{
    public int IndexSelected;
    public List<string> Options;

    public DropdownInfo()
    {
        // -1 means no selection, which matches the empty option list.
        IndexSelected = -1;
        Options = new List<string>();
    }
    public DropdownInfo(int indexSelected, List<string> options)
    {
        IndexSelected = indexSelected;
        Options = options != null ? options.Clone() as List<string> : new List<string>();

        if (Options.Count == 0)
        {
            IndexSelected = -1;
        }
        else if (IndexSelected >= Options.Count || IndexSelected < 0)
            IndexSelected = 0;
    }
    public DropdownInfo(DropdownInfo other)
    {
        IndexSelected = other.IndexSelected;
        Options = other.Options != null ? other.Options.Clone() as List<string> : new List<string>();

        if (Options.Count == 0)
        {
            IndexSelected = -1;
        }
        else if (IndexSelected >= Options.Count || IndexSelected < 0)
            IndexSelected = 0;
    }

    public DropdownInfo Clone()
    {
        return new DropdownInfo(this);
    }
}
