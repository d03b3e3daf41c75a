#nullable enable
using System;

namespace Renmevik.ViewModel.KeywordFilter;

public class SecurityTokenProvider : ISecurityTokenProvider
{
    /// <summary>
    /// Returned whenever no token was set, so callers never receive Guid.Empty.
    /// </summary>
    private static readonly Guid TEST_RESERVED_TOKEN = new Guid("11111111-2222-3333-4444-555555555555");

    private Guid m_securityToken = Guid.Empty;

    // Test with a magic value, used for testing with 'external' application which does not give the SecurityToken
    public Guid SecurityToken
    {
        get { return m_securityToken == Guid.Empty ? TEST_RESERVED_TOKEN : m_securityToken; }
        set
        {
            m_securityToken = value;
        }
    }

    public void RenewToken()
    {
        throw new NotSupportedException();
    }
}
