// Stand-in for AWSSDK.CognitoIdentityProvider: Cognito's errors, AmazonServiceExceptions carrying Cognito's error code and message.
using System;
using System.Net;
using Amazon.Runtime;

namespace Amazon.CognitoIdentityProvider
{
    public class AmazonCognitoIdentityProviderException : AmazonServiceException
    {
        public AmazonCognitoIdentityProviderException(string message, Exception innerException, ErrorType errorType, string errorCode, string requestId, HttpStatusCode statusCode)
            : base(message, innerException, errorType, errorCode, requestId, statusCode) { }

        /// <summary>The exception for a Cognito error code.</summary>
        internal static AmazonCognitoIdentityProviderException Crear(string codigo, string mensaje, HttpStatusCode estado)
        {
            var tipo = (int)estado >= 500 ? ErrorType.Receiver : ErrorType.Sender;
            // Every error code gives this base type and never a subclass such as
            // NotAuthorizedException, which the real client throws for that code.
            return new AmazonCognitoIdentityProviderException(mensaje, null, tipo, codigo, null, estado);
        }
    }
}

namespace Amazon.CognitoIdentityProvider.Model
{
    public class NotAuthorizedException : AmazonCognitoIdentityProviderException
    {
        public NotAuthorizedException(string message) : base(message, null, ErrorType.Sender, "NotAuthorizedException", null, HttpStatusCode.BadRequest) { }
    }
}
