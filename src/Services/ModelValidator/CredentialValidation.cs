/*
 * Checks an email address and a password, returning a Result<bool> that is true when the input is
 * valid or carries translated error text otherwise.
 */
using System;
using System.Collections.Generic;
using ApplicationModels.DataResult;
using ApplicationModels.Translation;
using System.Linq;
using System.Text.RegularExpressions;

namespace Services.ModelValidator
{
    public static class CredentialValidation
    {
        public static Result<bool> IsEmailValid(string email)
        {
            if (string.IsNullOrEmpty(email)) return new Result<bool>(ResultType.ValidationProblems, AppLanguage.EmailEmpty);
            email = email.Trim();
            const string pattern = @"^[\w!#$%&'*+\-/=?\^_`{|}~]+(\.[\w!#$%&'*+\-/=?\^_`{|}~]+)*@((([\w]+([-\w]*[\w]+)*\.)+[a-zA-Z]+)|((([01]?[0-9]{1,2}|2[0-4][0-9]|25[0-5])\.){3}([01]?[0-9]{1,2}|2[0-4][0-9]|25[0-5])))\z";
            Regex reg = new Regex(pattern, RegexOptions.Compiled);
            if (!reg.IsMatch(email)) return new Result<bool>(ResultType.ValidationProblems, AppLanguage.EmailFormatInvalid);
            return new Result<bool>(true);
        }

        public static Result<bool> IsPasswordValid(string password)
        {
           var containsNumber = new Regex("[0-9]+");
            // [A-Z] and [a-z] are ASCII ranges only, so "Äbcdef1" has no upper-case match.
            var containsUpperCaseChar = new Regex("[A-Z]+");
            var containsSixChars = new Regex(".{6,}");
            var containsLowerCase = new Regex("[a-z]+");

            var errorMsg = new List<string>();

            // Empty input returns only the empty message. Otherwise every failing rule is
            // collected, so all missing requirements come back at once; for example, "abc" yields
            // the number, upper-case and six-character messages.
            if (string.IsNullOrEmpty(password)) return new Result<bool>(ResultType.CredentialsNotValid, AppLanguage.PasswordEmpty);
            if (!containsNumber.IsMatch(password)) errorMsg.Add(AppLanguage.PasswordNumericValue);
            if (!containsUpperCaseChar.IsMatch(password)) errorMsg.Add(AppLanguage.PasswordUpperCase);
            if (!containsSixChars.IsMatch(password)) errorMsg.Add(AppLanguage.PasswordSixChars);
            if (!containsLowerCase.IsMatch(password)) errorMsg.Add(AppLanguage.PasswordLowerCase);

            if (errorMsg.Any()) return new Result<bool>(ResultType.CredentialsNotValid,errorMsg);
            return new Result<bool>(true);
        }

    }
}
