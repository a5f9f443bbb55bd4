/*
 * WPF validation rule that accepts only a non-empty string the Regex constructor can parse, and
 * reports a localized message otherwise.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Globalization;
using System.Text.RegularExpressions;

namespace TrackBack.View.Validationrules
{
    internal class RegexRule : ValidationRule
    {
        public RegexRule()
        { }

        #region ValidationRule Members

        /// <summary>
        /// Validates if the given string can be used as regular expression.
        /// </summary>
        /// <param name="value">e.g. ".*.com.*"</param>
        /// <param name="cultureInfo">CultureInfo</param>
        /// <returns>false if the expression can't be used.</returns>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // Null and empty input both fail with the tooltip text. A value that is not a string
            // makes the cast throw.
            if (((String)value) == null) return new ValidationResult(false, Localization.Resource.Dictionary.RegexBoxTooltip);
            return validate((String)value);
        }

        private static ValidationResult validate(String value)
        {
            try
            {
                // Constructing the Regex is the parse test: "[a" throws and fails with the
                // ValidRegex message, while ".*.com.*" passes. An empty string skips this step and
                // is rejected just below.
                if (value.Length > 0) new Regex(value);

            }
            catch (Exception)
            {
                return new ValidationResult(false, Localization.Resource.Dictionary.ValidRegex);
            }

            if (value.Equals("")) return new ValidationResult(false, Localization.Resource.Dictionary.RegexBoxTooltip);
            return new ValidationResult(true, null);
        }
        #endregion
    }
}
