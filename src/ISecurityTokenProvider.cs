#nullable enable
using System;
namespace Renmevik.ViewModel.KeywordFilter;

/// <summary>
/// Dispatched to all implemented interface
/// The goal here is to be able to communicate informations about token security between multiples keyword filter
/// </summary>
public interface ISecurityTokenProvider
{
    /// <summary>
    /// Shared between filter instances so one token update reaches all of them.
    /// </summary>
    Guid SecurityToken { get; set; }
    /// <summary>
    /// SecurityTokenProvider throws NotSupportedException here.
    /// </summary>
    void RenewToken();
}
