/*
 * Builds the URL of an icon within a shared SVG sprite. The version goes in the query string, or a
 * fresh GUID when no version is given.
 */
#nullable enable
using System;

namespace Renmevik.ViewModel.KeywordFilter;

public class Versioning
{
    private string m_version;

    public Versioning(string version)
    {
        m_version = string.IsNullOrEmpty(version) ? Guid.NewGuid().ToString() : version;
    }

    public string GetSvgPath(string filename)
    {
        return $"../_content/KeywordFilterLibrary/img/icons-filter.svg?{m_version}#{filename}";
    }
}
