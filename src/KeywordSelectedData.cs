/*
 * Wraps a backslash-separated keyword path and its last segment. Paths are ordered segment by
 * segment using a comparison that ignores case and accents, so a parent sorts before its children.
 * KeywordSelectedPathComparer delegates to that order, while KeywordSelectedTestComparer compares
 * whole paths as invariant, case-insensitive strings.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;

namespace Renmevik.ViewModel.KeywordFilter;

/// <summary>
/// Mainly usefull for comparing keyword paths
/// </summary>
public class KeywordSelectedData : IComparable<KeywordSelectedData>
{
    public string? Value { get; set; }
    public string? FullPath { get; set; }

    public string? FullPathDisplay
    {
        get
        {
            // We need this because we can't incorporate System.IO.Path.DirectorySeparatorChar with JS querying  
            return FullPath!.Replace(IKeywordFilterService.SEPARATOR, '/');
        }
    }

    public KeywordSelectedData() { }

    public KeywordSelectedData(string path)
    {
        FullPath = path;
        // "A\B\C" gives "C". A path without a separator is its own Value.
        Value    = path.Split(IKeywordFilterService.SEPARATOR).Last();
    }

    /// <summary>
    /// Comparing "A\B" with "A\B\C", both segments match and the other path is longer, so the
    /// result is -1. Swapping them hits the length check at i = 2 and gives 1.
    /// </summary>
    public int CompareTo(KeywordSelectedData other)
    {
        if (other == this)
            return 0;
        if (StringComparer.Compare_String_CI_AI(other.FullPath, this.FullPath) == 0)
            return 0;

        string[] pathOne = this.FullPath!.Split(IKeywordFilterService.SEPARATOR);
        string[] pathTwo = other.FullPath!.Split(IKeywordFilterService.SEPARATOR);

        for (int i = 0; i < pathOne.Length; i++)
        {
            if (i >= pathTwo.Length || pathTwo[i] == null)
                return 1;
            int result = StringComparer.Compare_String_CI_AI(pathOne[i], pathTwo[i]);
            if (result != 0)
                return result;
        }

        return (pathTwo.Length > pathOne.Length) ? -1 : 0;
    }
}

public class KeywordSelectedPathComparer : IComparer<KeywordSelectedData>
{
    public int Compare(KeywordSelectedData x, KeywordSelectedData y)
    {
        return x.CompareTo(y);
    }
}

public class KeywordSelectedTestComparer : IComparer<KeywordSelectedData>
{
    public int Compare(KeywordSelectedData x, KeywordSelectedData y)
    {
        return String.Compare(x.FullPath, y.FullPath, StringComparison.InvariantCultureIgnoreCase);
    }
}
