using System.Linq;
using ApplicationModels.Translation;
using Services.ModelValidator;
using Xunit;

namespace ObreNex.Tests.Services
{
    public class CredentialValidationTests
    {
        // an e-mail needs text@domain.tld (spaces around it are trimmed); a password needs a number, an upper- and a
        // lowercase letter and six characters; each broken rule gives its own message
        [Theory]
        [InlineData("", "Secret1", nameof(AppLanguage.EmailEmpty))]
        [InlineData("anna@example", "Secret1", nameof(AppLanguage.EmailFormatInvalid))]
        [InlineData("anna@example.com", "", nameof(AppLanguage.PasswordEmpty))]
        [InlineData("anna@example.com", "Secret", nameof(AppLanguage.PasswordNumericValue))]
        [InlineData("anna@example.com", "secret1", nameof(AppLanguage.PasswordUpperCase))]
        [InlineData("anna@example.com", "Sec1", nameof(AppLanguage.PasswordSixChars))]
        [InlineData("anna@example.com", "SECRET1", nameof(AppLanguage.PasswordLowerCase))]
        [InlineData(" anna.berg@mail.example.com ", "Secret1", null)]
        public void Credentials_AreRefusedWithTheMessageOfEachBrokenRule(string email, string password, string error)
        {
            // Each case breaks at most one rule, so at most one message is expected. "Sec1" lacks
            // only length.
            var emailResult = CredentialValidation.IsEmailValid(email);
            var passwordResult = CredentialValidation.IsPasswordValid(password);

            // Credentials pass only when both checks do. The errors are compared in order, e-mail
            // first.
            Assert.Equal(error == null, emailResult.Data && passwordResult.Data);
            Assert.Equal(error == null ? new string[0] : new[] { AppLanguage.ResourceManager.GetString(error) },
                emailResult.Errors.Concat(passwordResult.Errors));
        }
    }
}
