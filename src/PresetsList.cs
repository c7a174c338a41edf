/*
 * Read-only sequence of preset indices that copies the given array into its own list, so later
 * changes to that array are not seen; it exposes only Count and enumeration.
 */
using System.Collections;
using System.Collections.Generic;

public class PresetsList : IEnumerable
{
    private List<int> _presetsList;

    public PresetsList(int[] array)
    {
        _presetsList = new List<int>(array);
    }

    public int Count
    {
        get { return _presetsList.Count; }
    }

    public IEnumerator<int> GetEnumerator()
    {
        return _presetsList.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
