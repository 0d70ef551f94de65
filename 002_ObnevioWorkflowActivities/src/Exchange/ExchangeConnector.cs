using System;
using Microsoft.Exchange.WebServices.Data;
using Obnevio.Workflow.ComponentModel.Objects;

namespace Obnevio.Workflow.Activities.Exchange
{
    /// <summary>
    /// Makes the Exchange Web Services client for a web service the workflow server knows: its URL,
    /// and its user (domain\user or user) with the enciphered password, or the server's own account
    /// when it names no user. Making it does not contact the server.
    /// </summary>
    internal static class ExchangeConnector
    {
        public static ExchangeService GetExchangeService(WebServiceProperties properties)
        {
            ExchangeService service = new ExchangeService(ExchangeVersion.Exchange2010_SP2);
            service.Url = new Uri(properties.ServiceURL);
            if (string.IsNullOrWhiteSpace(properties.UserName))
            {
                service.UseDefaultCredentials = true;
                return service;
            }

            string password = string.IsNullOrEmpty(properties.PasswordCipher) ? string.Empty : new SecureString(properties.PasswordCipher, true).Decrypt();
            string[] domainUser = properties.UserName.Split('\\');
            service.Credentials = domainUser.Length == 2 ? new WebCredentials(domainUser[1], password, domainUser[0])
                                                         : new WebCredentials(properties.UserName, password);
            return service;
        }
    }
}
