/*
 * Maps a content-type name to a new IContentType whose Verify check suits that kind of field.
 * Matching upper-cases the input, so "cpf", "Cpf" and "CPF" all give a CpfType.
 */
using System;

namespace SelreFen.Models.SearchContentTypes
{
    public class ContentTypeFactory
    {
        private const string Barcode = "BARCODE";
        private const string CharacterString = "CHARACTERSTRING";
        private const string CharacterStringWithNumber = "CHARACTERSTRINGWITHNUMBER";
        private const string Currency = "CURRENCY";
        private const string Date = "DATE";
        private const string Numeric = "NUMERIC";
        private const string Paragraphy = "PARAGRAPHY";
        private const string Phone = "PHONE";
        private const string StaticText = "STATICTEXT";
        private const string Cpf = "CPF";
        private const string Cnpj = "CNPJ";
        private const string RegexCustom = "REGEXCUSTOM";
        private const string ConstantValue = "CONSTANTVALUE";
        private const string ValueVariable = "VALUEVARIABLE";
        private const string Condition = "CONDITION";

        public static IContentType construct(string type)
        {
            // A null type throws NullReferenceException from ToUpper before any case is tried.
            switch (type.ToUpper())
            {
                case Barcode:
                    return new BarcodeType();
                case CharacterString:
                    return new CharacterStringType();
                case CharacterStringWithNumber:
                    return new CharacterStringWithNumberType();
                case Currency:
                    return new CurrencyType();
                case Date:
                    return new DateType();
                case Numeric:
                    return new NumericType();
                // The key is spelled "PARAGRAPHY", matching ParagraphyType.Type upper-cased, so
                // "Paragraph" would not match.
                case Paragraphy:
                    return new ParagraphyType();
                case Phone:
                    return new PhoneType();
                case StaticText:
                    return new StaticTextType();
                // Cpf and Cnpj are the only types here whose Verify does real checking; every
                // other type listed accepts any string.
                case Cpf:
                    return new CpfType();
                case Cnpj:
                    return new CnpjType();
                case RegexCustom:
                    return new RegexCustom();
                // Inside this class the constant and the class share the name ConstantValue. The
                // case label uses the constant, and new uses the class from this namespace.
                case ConstantValue:
                    return new ConstantValue();
                case ValueVariable:
                    return new ValueVariable();
                // Any unmatched name returns null instead of throwing.
                default:
                    return null;
            }
        }
    }
}
