/*
 * Checks each of the eight name orders against one full set of name parts, then checks that
 * missing parts vanish cleanly and that an unknown order code throws.
 */
using System;
using FullNameGenerator;
using Xunit;
using static FullNameGenerator.FullNameGenerator;

public class FullNameGeneratorTests
{
    [Theory]
    [InlineData(0, "Adams, John")]
    [InlineData(1, "John Adams")]
    [InlineData(2, "Adams, John Q.")]
    [InlineData(3, "John Q. Adams")]
    [InlineData(4, "Adams, John Quincy")]
    [InlineData(5, "John Quincy Adams")]
    [InlineData(6, "Adams John")]
    [InlineData(7, "AdamsJohn")]
    public void EachOrderJoinsTheParts(int convention, string expected)
    {
        // The integer is cast to the enum, so these cases also pin the option numbering from 0 to
        // 7.
        Assert.Equal(expected, GenerateFullName((FullNameConventionCode)convention, "John", "Quincy", "Adams"));
    }

    [Fact]
    public void MissingPartsDropOutWithTheirSeparators()
    {
        Assert.Equal("Adams", GenerateFullName(FullNameConventionCode.LastFirst, null, null, "Adams"));
        Assert.Equal("John Adams", GenerateFullName(FullNameConventionCode.FirstMiddleInitialLast, "John", "", "Adams"));
        Assert.Equal("Adams, John", GenerateFullName(FullNameConventionCode.LastFirstMiddle, "John", null, "Adams"));
        // With all parts missing, the result is an empty string, not null.
        Assert.Equal("", GenerateFullName(FullNameConventionCode.FirstMiddleLast, null, null, null));
        Assert.Throws<ArgumentOutOfRangeException>(() => GenerateFullName((FullNameConventionCode)8, "John", null, "Adams"));
    }
}
