using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;

namespace LinqToSqlite
{
    internal partial class BazaDanychOsób
    {
        private readonly BazaDanychOsóbDbContext strumienPlikuBazaDanych = new BazaDanychOsóbDbContext();

        public BazaDanychOsób() => strumienPlikuBazaDanych.Database.EnsureCreated();

        /// <summary>
        /// Reads without tracking, so the returned objects are copies that the database does not follow.
        /// </summary>
        private Osoba[] PobierzDaneOsoby(out Adres[] adresy)
        {
            adresy = strumienPlikuBazaDanych.Adresy.AsNoTracking().ToArray();
            return strumienPlikuBazaDanych.Osoby.AsNoTracking().Include(osoba => osoba.Adres).ToArray();
        }

        /// <summary>
        /// The given arrays become the whole content of both tables. A person's address is kept under
        /// the person's Id, in place of the one with that Id in adresy, as this[id] looks it up so.
        /// </summary>
        private void ZapiszDaneOsoby(Osoba[] osoby, Adres[] adresy)
        {
            Dictionary<int, Adres> adresyWedługId = adresy.ToDictionary(adres => adres.Id);
            foreach (Osoba osoba in osoby.Where(osoba => osoba.Adres != null))
            {
                osoba.Adres = new Adres
                {
                    Id = osoba.Id,
                    Miasto = osoba.Adres.Miasto,
                    Ulica = osoba.Adres.Ulica,
                    NumerDomu = osoba.Adres.NumerDomu,
                    NumerMieszkania = osoba.Adres.NumerMieszkania
                };
                adresyWedługId[osoba.Id] = osoba.Adres;
            }

            strumienPlikuBazaDanych.ChangeTracker.Clear();
            using IDbContextTransaction transakcja = strumienPlikuBazaDanych.Database.BeginTransaction();
            strumienPlikuBazaDanych.Osoby.ExecuteDelete();
            strumienPlikuBazaDanych.Adresy.ExecuteDelete();
            strumienPlikuBazaDanych.Adresy.AddRange(adresyWedługId.Values);
            strumienPlikuBazaDanych.Osoby.AddRange(osoby);
            strumienPlikuBazaDanych.SaveChanges();
            transakcja.Commit();
        }
    }
}
