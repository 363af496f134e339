/*
 * A person record with public fields, an aligned table-row text form and a field-by-field copy.
 */
using System;

namespace LINQtoObjects{
    class Osoba : ICloneable
    {
        public int Id;
        public string Imię;
        public string Nazwisko;
        public int NumerTelefonu;
        public int Wiek;
        public override string ToString()
        {
            // Positive widths right-align each field, so Wiek 7 prints as four spaces then 7,
            // keeping rows in columns.
            return $"| {Id,4} | {Imię,10}| {Nazwisko,10}| {NumerTelefonu,10}| {Wiek,5} |";
        }
        public static readonly Osoba OsobaPusta = new Osoba();
        public object Clone()=>new Osoba
        {
            Id = this.Id,
            Imię = this.Imię[..],
            Nazwisko = this.Nazwisko[..],
            NumerTelefonu = this.NumerTelefonu,
            Wiek = this.Wiek
        };
    }
}
