/*
 * Builds a display name from first, middle and last name parts in one of eight orders. The enum
 * numbers match the organization's option values, so a stored option value can be cast straight to
 * a convention. GenerateFullName picks the order, and Join filters out missing parts before
 * joining.
 */
using System;

namespace FullNameGenerator
{
    /// <summary>
    /// The name orders, numbered as the organization's fullnameconventioncode option set.
    /// </summary>
    public enum FullNameConventionCode
    {
        LastFirst = 0,
        FirstLast = 1,
        LastFirstMiddleInitial = 2,
        FirstMiddleInitialLast = 3,
        LastFirstMiddle = 4,
        FirstMiddleLast = 5,
        LastSpaceFirst = 6,
        LastNoSpaceFirst = 7
    }

    public static class FullNameGenerator
    {
        /// <summary>
        /// Joins the name parts in the given order. A null or empty part drops out together with
        /// its separator.
        /// </summary>
        public static string GenerateFullName(FullNameConventionCode convention, string firstName, string middleName, string lastName)
        {
            // "Quincy" becomes "Q."; a null or empty middle name gives null, so Join drops the
            // initial.
            string middleInitial = String.IsNullOrEmpty(middleName) ? null : middleName.Substring(0, 1) + ".";
            switch (convention)
            {
                case FullNameConventionCode.LastFirst:
                    return Join(", ", lastName, firstName);
                case FullNameConventionCode.FirstLast:
                    return Join(" ", firstName, lastName);
                case FullNameConventionCode.LastFirstMiddleInitial:
                    // The inner Join runs first; with first name and initial both missing it
                    // returns "", which the outer Join then drops, leaving just the last name with
                    // no trailing comma.
                    return Join(", ", lastName, Join(" ", firstName, middleInitial));
                case FullNameConventionCode.FirstMiddleInitialLast:
                    return Join(" ", firstName, middleInitial, lastName);
                case FullNameConventionCode.LastFirstMiddle:
                    return Join(", ", lastName, Join(" ", firstName, middleName));
                case FullNameConventionCode.FirstMiddleLast:
                    return Join(" ", firstName, middleName, lastName);
                case FullNameConventionCode.LastSpaceFirst:
                    return Join(" ", lastName, firstName);
                case FullNameConventionCode.LastNoSpaceFirst:
                    // The empty separator runs the two parts together, as in "AdamsJohn".
                    return Join("", lastName, firstName);
                default:
                    // Any value outside 0 to 7 ends here, such as a cast from an unknown option
                    // value.
                    throw new ArgumentOutOfRangeException("convention");
            }
        }

        private static string Join(string separator, params string[] parts)
        {
            // Only null and "" are filtered out; a whitespace-only part is kept. When every part
            // is missing, the result is an empty string, not null.
            return String.Join(separator, Array.FindAll(parts, part => !String.IsNullOrEmpty(part)));
        }
    }
}
