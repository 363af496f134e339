/*
 * Defines person and address models, an EF Core context over a SQLite file, and a person
 * repository, BazaDanychOsób. Each repository operation loads the full person and address arrays
 * through PobierzDaneOsoby, works on them in memory, and writes both arrays back through
 * ZapiszDaneOsoby. Because every call reloads everything, values read in one call are not kept
 * between calls.
 */
using System;
using System.Collections.Generic;
using Microsoft.EntityFrameworkCore;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace LinqToSqlite
{
    // ============ Klasy modelu ============

    internal class Osoba : ICloneable
    {
        [Key]
        public int Id { get; set; }
        public string Imię { get; set; }
        public string Nazwisko { get; set; }
        public int NumerTelefonu { get; set; }
        public int Wiek { get; set; }
        public Adres Adres { get; set; }
        /// <summary>
        /// Shared sentinel returned for unknown ids: Id stays 0 and both numbers are -1. Every
        /// lookup miss returns this same instance.
        /// </summary>
        public static readonly Osoba OsobaPusta = new Osoba { Imię = "", Nazwisko = "", NumerTelefonu = -1, Wiek = -1, Adres = null };

        public override string ToString() => $"ID: {Id} Imię: {Imię} Nazwisko: {Nazwisko} Numer telefonu: {NumerTelefonu} Wiek: {Wiek} Adres: {Adres}";
        /// <summary>
        /// MemberwiseClone is shallow, so the copy shares the original's Adres object.
        /// </summary>
        public object Clone() => MemberwiseClone();
        public override bool Equals(object obj)
        {
            if (obj is not Osoba osoba) return false;
            // The static object.Equals treats two null addresses as equal and otherwise calls
            // Adres.Equals.
            return osoba.Id == this.Id && osoba.Imię == this.Imię && osoba.Nazwisko == this.Nazwisko &&
                   osoba.NumerTelefonu == this.NumerTelefonu && osoba.Wiek == this.Wiek && Equals(osoba.Adres, this.Adres);
        }
        /// <summary>
        /// Hashes the same fields Equals compares, so objects that are equal get equal hashes.
        /// </summary>
        public override int GetHashCode() => (Id, Imię, Nazwisko, NumerTelefonu, Wiek, Adres).GetHashCode();
    }

    internal class Adres
    {
        [Key]
        public int Id { get; set; }
        public string Miasto { get; set; }
        public string Ulica { get; set; }
        public int NumerDomu { get; set; }
        public int? NumerMieszkania { get; set; }

        public override string ToString() => $"Id: {Id} Miasto: {Miasto} Ulica: {Ulica} Numer domu: {NumerDomu} Numer mieszkania: {NumerMieszkania}";
        public override bool Equals(object obj)
        {
            if (obj is not Adres adres) return false;
            // Nullable comparison: two missing flat numbers count as equal.
            return adres.Id == this.Id && adres.Miasto == this.Miasto && adres.Ulica == this.Ulica &&
                   adres.NumerDomu == this.NumerDomu && adres.NumerMieszkania == this.NumerMieszkania;
        }
        public override int GetHashCode() => (Id, Miasto, Ulica, NumerDomu, NumerMieszkania).GetHashCode();
    }

    internal static class Rozszerzenia
    {
        public static void Wyświetl<T>(this IEnumerable<T> list)
        {
            // Enumerates the sequence once and prints each item's ToString on its own line.
            foreach (T item in list) Console.WriteLine(item);
        }
    }

    // ============ DbContext (EF Core) ============
    internal class BazaDanychOsóbDbContext : DbContext
    {
        public DbSet<Osoba> Osoby { get; set; }
        public DbSet<Adres> Adresy { get; set; }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            // A relative file name, so the SQLite file is located relative to the process's
            // working directory.
            optionsBuilder.UseSqlite("Data Source=moja_baza.db");
        }
    }

    // ============ Klasa BazaDanychOsób ============

    internal partial class BazaDanychOsób : IDisposable
    {
        /// <summary>
        /// Disposing closes the database context; the object is unusable afterwards.
        /// </summary>
        public void Dispose() => kontekstBazyDanych.Dispose();

        /// <summary>
        /// Each read reloads all data; Adresy below discards the loaded persons and keeps only the
        /// addresses.
        /// </summary>
        public Osoba[] Osoby { get => PobierzDaneOsoby(out Adres[] _); }
        public Adres[] Adresy { get { PobierzDaneOsoby(out Adres[] adresy); return adresy; } }

        public Osoba PobierzOsobę(int idOsoby) => this[idOsoby];
        public Osoba this[int idOsoby] 
        {
            get
            {
                Osoba[] osoby = PobierzDaneOsoby(out Adres[] adresy);
                foreach (Osoba osoba in osoby)
                    if (osoba.Id == idOsoby)
                    {
                        // Pairs a person with the address whose Id equals the person's Id; Single
                        // throws if zero or several addresses match.
                        osoba.Adres = adresy.Single(adres => adres.Id == osoba.Id);
                        // Returns a copy so caller edits don't change the loaded array, though
                        // Adres is still shared.
                        return (Osoba)osoba.Clone();
                    }
                // An unknown id yields the sentinel rather than null or an exception.
                return Osoba.OsobaPusta;
            }
            // Assigning to an id that doesn't exist adds nothing, because ZmieńDaneOsoby only
            // replaces matching entries.
            set => ZmieńDaneOsoby(idOsoby, value);
        }

        public int[] IdentyfikatoryOsób => PobierzDaneOsoby(out Adres[] _).Select(osoba => osoba.Id).ToArray();
        public int DodajOsobę(Osoba osoba)
        {
            Osoba[] osoby = PobierzDaneOsoby(out Adres[] adresy);

            // Next id is the highest existing id plus one; with no persons, DefaultIfEmpty gives
            // 0, so the first id is 1. For ids {1, 4} the result is 5.
            int nowyId = IdentyfikatoryOsób.DefaultIfEmpty().Max() + 1;
            // Copies the fields into a new object, so any Id set on the argument is ignored.
            osoby = [.. osoby, new Osoba
            {
                Id = nowyId,
                Imię = osoba.Imię,
                Nazwisko = osoba.Nazwisko,
                NumerTelefonu = osoba.NumerTelefonu,
                Wiek = osoba.Wiek,
                Adres = osoba.Adres
            }];

            ZapiszDaneOsoby(osoby, adresy);

            return nowyId;
        }
        public void UsuńOsobę(int idOsoby)
        {
            Osoba[] osoby = PobierzDaneOsoby(out Adres[] adresy);
            // If no person has this id, the arrays are saved back unchanged.
            osoby = osoby.Where(osoba => osoba.Id != idOsoby).ToArray();
            ZapiszDaneOsoby(osoby, adresy);
        }
        public void ZmieńDaneOsoby(int idOsoby, Osoba noweDaneOsoby)
        {
            Osoba[] osoby = PobierzDaneOsoby(out Adres[] adresy);
            // No break: every entry with a matching id is replaced, and the stored Id stays
            // idOsoby whatever noweDaneOsoby.Id holds.
            for (int i = 0; i < osoby.Length; i++)
                if (osoby[i].Id == idOsoby)
                {
                    osoby[i] =new Osoba
                    {
                        Id = idOsoby,
                        Imię = noweDaneOsoby.Imię,
                        Nazwisko = noweDaneOsoby.Nazwisko,
                        NumerTelefonu = noweDaneOsoby.NumerTelefonu,
                        Wiek = noweDaneOsoby.Wiek,
                        Adres = noweDaneOsoby.Adres
                    };
                }

            ZapiszDaneOsoby(osoby, adresy);
        }

    }
}
