#nullable enable
using System;

namespace Renmevik.ViewModel.KeywordFilter;

/// <summary>
/// This class can be throw by Access Channel webservice.
/// All methods can throw this exception.
/// </summary>
internal class FilterWSException : Exception
{
    private const string INTERNAL_ERROR_MSG = "WS proxy error";
    /// <summary>
    /// Kind of failure, so callers can react differently to token, rights and other errors.
    /// </summary>
    public enum ErrorKind
    {
        InvalidToken, //--> The token is invalid (null token aswell)
        NoAccessRights, //--> No need for a renew, the user has not -> Display access denied message
        InternalError, //--> Any other error
        Disconnected //--> The web service could not be reached
    }
    public FilterWSException(ErrorKind errorKind)
    {
        Error = errorKind;
    }
    /// <summary>
    /// Any wrapped exception is always classed as InternalError.
    /// </summary>
    public FilterWSException(Exception innerException) : base(INTERNAL_ERROR_MSG, innerException)
    {
        Error = ErrorKind.InternalError;
    }
    public ErrorKind Error { get; private set; }  
}
