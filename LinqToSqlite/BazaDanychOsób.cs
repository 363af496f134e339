using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;

namespace LinqToSqlite
{
    internal partial class BazaDanychOsób
    {
        private readonly BazaDanychOsóbDbContext kontekstBazyDanych = new BazaDanychOsóbDbContext();

        public BazaDanychOsób() => kontekstBazyDanych.Database.EnsureCreated();

        /// <summary>
        /// Reads without tracking, so the returned objects are copies that the database does not follow.
        /// </summary>
        private Osoba[] PobierzDaneOsoby(out Adres[] adresy)
        {
            adresy = kontekstBazyDanych.Adresy.AsNoTracking().ToArray();
            return kontekstBazyDanych.Osoby.AsNoTracking().Include(osoba => osoba.Adres).ToArray();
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

            kontekstBazyDanych.ChangeTracker.Clear();
            using IDbContextTransaction transakcja = kontekstBazyDanych.Database.BeginTransaction();
            kontekstBazyDanych.Osoby.ExecuteDelete();
            kontekstBazyDanych.Adresy.ExecuteDelete();
            kontekstBazyDanych.Adresy.AddRange(adresyWedługId.Values);
            kontekstBazyDanych.Osoby.AddRange(osoby);
            kontekstBazyDanych.SaveChanges();
            transakcja.Commit();
        }
    }
}
