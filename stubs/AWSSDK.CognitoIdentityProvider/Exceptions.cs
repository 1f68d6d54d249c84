// Stand-in for AWSSDK.CognitoIdentityProvider: Cognito's error types, AmazonServiceExceptions carrying Cognito's error code and message.
using System;
using System.Net;
using Amazon.Runtime;

namespace Amazon.CognitoIdentityProvider
{
    public class AmazonCognitoIdentityProviderException : AmazonServiceException
    {
        public AmazonCognitoIdentityProviderException(string message, Exception innerException, ErrorType errorType, string errorCode, string requestId, HttpStatusCode statusCode)
            : base(message, innerException, errorType, errorCode, requestId, statusCode) { }

        /// <summary>The exception for a Cognito error code (the generic one for codes without their own type).</summary>
        internal static AmazonCognitoIdentityProviderException Crear(string codigo, string mensaje, string requestId, HttpStatusCode estado)
        {
            var tipo = (int)estado >= 500 ? ErrorType.Receiver : ErrorType.Sender;
            switch (codigo)
            {
                case "NotAuthorizedException": return new Model.NotAuthorizedException(mensaje, null, tipo, codigo, requestId, estado);
                case "UserNotFoundException": return new Model.UserNotFoundException(mensaje, null, tipo, codigo, requestId, estado);
                case "CodeMismatchException": return new Model.CodeMismatchException(mensaje, null, tipo, codigo, requestId, estado);
                case "ExpiredCodeException": return new Model.ExpiredCodeException(mensaje, null, tipo, codigo, requestId, estado);
                case "InvalidPasswordException": return new Model.InvalidPasswordException(mensaje, null, tipo, codigo, requestId, estado);
                case "InvalidParameterException": return new Model.InvalidParameterException(mensaje, null, tipo, codigo, requestId, estado);
                case "LimitExceededException": return new Model.LimitExceededException(mensaje, null, tipo, codigo, requestId, estado);
                default: return new AmazonCognitoIdentityProviderException(mensaje, null, tipo, codigo, requestId, estado);
            }
        }
    }
}

namespace Amazon.CognitoIdentityProvider.Model
{
    public class NotAuthorizedException : AmazonCognitoIdentityProviderException
    {
        public NotAuthorizedException(string message) : this(message, null, ErrorType.Sender, "NotAuthorizedException", null, HttpStatusCode.BadRequest) { }
        public NotAuthorizedException(string message, Exception innerException, ErrorType errorType, string errorCode, string requestId, HttpStatusCode statusCode)
            : base(message, innerException, errorType, errorCode, requestId, statusCode) { }
    }

    public class UserNotFoundException : AmazonCognitoIdentityProviderException
    {
        public UserNotFoundException(string message, Exception innerException, ErrorType errorType, string errorCode, string requestId, HttpStatusCode statusCode)
            : base(message, innerException, errorType, errorCode, requestId, statusCode) { }
    }

    public class CodeMismatchException : AmazonCognitoIdentityProviderException
    {
        public CodeMismatchException(string message, Exception innerException, ErrorType errorType, string errorCode, string requestId, HttpStatusCode statusCode)
            : base(message, innerException, errorType, errorCode, requestId, statusCode) { }
    }

    public class ExpiredCodeException : AmazonCognitoIdentityProviderException
    {
        public ExpiredCodeException(string message, Exception innerException, ErrorType errorType, string errorCode, string requestId, HttpStatusCode statusCode)
            : base(message, innerException, errorType, errorCode, requestId, statusCode) { }
    }

    public class InvalidPasswordException : AmazonCognitoIdentityProviderException
    {
        public InvalidPasswordException(string message, Exception innerException, ErrorType errorType, string errorCode, string requestId, HttpStatusCode statusCode)
            : base(message, innerException, errorType, errorCode, requestId, statusCode) { }
    }

    public class InvalidParameterException : AmazonCognitoIdentityProviderException
    {
        public InvalidParameterException(string message, Exception innerException, ErrorType errorType, string errorCode, string requestId, HttpStatusCode statusCode)
            : base(message, innerException, errorType, errorCode, requestId, statusCode) { }
    }

    public class LimitExceededException : AmazonCognitoIdentityProviderException
    {
        public LimitExceededException(string message, Exception innerException, ErrorType errorType, string errorCode, string requestId, HttpStatusCode statusCode)
            : base(message, innerException, errorType, errorCode, requestId, statusCode) { }
    }
}
