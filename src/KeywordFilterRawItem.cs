/*
 * One flat result row: up to five keyword levels, where deeper levels are null or empty, plus a
 * document count.
 */
#nullable enable

namespace Renmevik.ViewModel.KeywordFilter;

/// <summary>
/// Content of the data provider
/// </summary>
public class KeywordFilterRawItem
{
    public string? Level1 { get; set; }
    public string? Level2 { get; set; }
    public string? Level3 { get; set; }
    public string? Level4 { get; set; }
    public string? Level5 { get; set; }

    public int documentCount { get; set; }

}
