/*
 * Helpers that flatten line breaks and build test names by adding a fixed prefix or suffix.
 */
using System;

namespace System
{
	public static class TestingStringExtensions
	{
		/// <summary>
		/// "\r\n" is replaced first so a Windows break becomes one space, not a stray carriage
		/// return plus a space. A null input gives null.
		/// </summary>
		public static string ReplaceNewLineWithSpace (this string value) => value?.Replace ("\r\n", " ").Replace ("\n", " ");
		public static string RemoveNewLine (this string value) => value?.Replace ("\r\n", "").Replace ("\n", "");
		/// <summary>
		/// "Save".ToButton() gives "SaveButton". A null value gives just "Button".
		/// </summary>
		public static string ToButton (this string value) => value + "Button";
		public static string ToDeleteButton (this string value) => value + "DeleteButton";
		public static string ToLabel (this string value) => value + "Label";
		public static string ToDisplay (this string value) => value + "Display";
		public static string PreviousPreFix (this string value) => "Previous" + value;
	}
}
