/*
 * Accepts a string only if Int32.Parse reads it as a whole number of 0 or more; anything else
 * gives an invalid result with a localized message. For example, "0" passes, "-1" and "" give
 * EnterNaturalZero, "x1" gives NoDigitString, and "3000000000" gives NumberOverflow.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace TrackBack.View.Validationrules
{
    /*This class describes a validation rule for UI-elements. It ensures that only elements of type int with value >= 0 are passed in the associated elements.*/
    internal class IsNaturalWithZeroNumericRule : ValidationRule
    {
        public IsNaturalWithZeroNumericRule() : base()
        {
        }
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // The cast sits outside the try block, so its failure is not turned into a validation
            // message.
            String data = (String)value;
            int number;
            bool isNegative = false;
            // An empty string is rejected here. A null string reaches Int32.Parse, and its
            // ArgumentNullException maps to the same message.
            if (data != null && data.Equals(""))
            {
                return new ValidationResult(false, Localization.Resource.Dictionary.EnterNaturalZero);
            }
            try
            {
                // Parse uses the current culture rather than the cultureInfo argument, and it
                // allows surrounding whitespace and a leading sign.
                number = Int32.Parse(data);
                if (number < 0)
                {
                    isNegative = true;
                }
            }
            catch (OverflowException)
            {
                return new ValidationResult(false, Localization.Resource.Dictionary.NumberOverflow);
            }
            catch (FormatException)
            {
                return new ValidationResult(false, Localization.Resource.Dictionary.NoDigitString);
            }
            catch (ArgumentNullException)
            {
                return new ValidationResult(false, Localization.Resource.Dictionary.EnterNaturalZero);
            }
            catch (Exception e)
            {
                return new ValidationResult(false, Localization.Resource.Dictionary.IllegalCharacter + e.Message);
            }
            // Negative numbers pass parsing and are rejected only here, which keeps their message
            // apart from the format and overflow messages.
            if (isNegative)
            {
                return new ValidationResult(false, Localization.Resource.Dictionary.EnterNaturalZero);
            }
            else
            {
                return new ValidationResult(true, null);
            }
        }
    }
}
