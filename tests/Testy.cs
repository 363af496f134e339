/*
 * Checks the program with xUnit: the entry point run end to end, the in-memory table printing and
 * Clone, and the database class through adding, reading, changing and removing people. Helpers
 * delete the shared database file and capture what is written to the console, and because both are
 * shared the assembly turns off parallel runs. Each database test starts with no database file,
 * since the class constructor deletes it before every test method.
 */
using System;
using System.IO;
using System.Linq;
using LinqToSqlite;
using Microsoft.Data.Sqlite;
using Xunit;

// The database file and the console are shared, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Testy
{
    internal static class Pomocnicy
    {
        /// <summary>
        /// Pooled connections can keep the file open, so they are released first; File.Delete does
        /// nothing when the file is already missing, so this also works on a first run.
        /// </summary>
        public static void UsuńBazę()
        {
            SqliteConnection.ClearAllPools();
            File.Delete("moja_baza.db");
        }

        /// <summary>
        /// Runs the action with Console.Out pointed at a StringWriter and returns everything
        /// written; the finally block puts the previous writer back even when the action throws, so
        /// later tests print normally.
        /// </summary>
        public static string Wypisane(Action akcja)
        {
            TextWriter poprzedni = Console.Out;
            StringWriter wyjście = new StringWriter();
            Console.SetOut(wyjście);
            try { akcja(); }
            finally { Console.SetOut(poprzedni); }
            return wyjście.ToString();
        }

        public static Osoba NowaOsoba(string imię, string miasto) => new Osoba
        {
            Imię = imię,
            Nazwisko = "Nowak",
            NumerTelefonu = 123456789,
            Wiek = 30,
            Adres = new Adres { Miasto = miasto, Ulica = "Długa", NumerDomu = 7, NumerMieszkania = null }
        };
    }

    public class TestyStartu
    {
        [Fact]
        public void MainPokazujeTabelęIZapisanąOsobę()
        {
            Pomocnicy.UsuńBazę();
            // Main is static and takes no parameters, so the entry point is invoked with a null
            // target and null arguments.
            string wyjście = Pomocnicy.Wypisane(() => typeof(Program).Assembly.EntryPoint.Invoke(null, null));

            Assert.Contains("|    1 |        Jan|   Kowalski|  501234567|    34 |", wyjście);
            // The file was deleted just before, so the person Main adds gets Id 1.
            Assert.Contains("Dodana osoba:" + Environment.NewLine + "ID: 1 Imię: Katarzyna", wyjście);
            Assert.Contains("Miasto: Kraków", wyjście);
        }
    }

    public class TestyLINQtoObjects
    {
        [Fact]
        public void WyświetlPiszeWierszeZWyrównanymiKolumnami()
        {
            LINQtoObjects.Osoba[] osoby =
            [
                new LINQtoObjects.Osoba { Id = 1, Imię = "Jan", Nazwisko = "Kowalski", NumerTelefonu = 5, Wiek = 34 },
                new LINQtoObjects.Osoba { Id = 2, Imię = "Maksymilianek", Nazwisko = "Nowak", NumerTelefonu = 6, Wiek = 7 }
            ];
            string wyjście = Pomocnicy.Wypisane(() => LINQtoObjects.Rozszerzenia.Wyświetl(osoby));

            // Maksymilianek is longer than the name column, so it is printed whole and shifts the
            // rest of its row right instead of being cut.
            Assert.Equal(
                "|    1 |        Jan|   Kowalski|          5|    34 |" + Environment.NewLine +
                "|    2 | Maksymilianek|      Nowak|          6|     7 |" + Environment.NewLine, wyjście);
        }

        [Fact]
        public void CloneDajeNiezależnąKopięIRzucaDlaOsobyPustej()
        {
            LINQtoObjects.Osoba osoba = new LINQtoObjects.Osoba { Id = 3, Imię = "Ewa", Nazwisko = "Lis", NumerTelefonu = 9, Wiek = 40 };
            LINQtoObjects.Osoba kopia = (LINQtoObjects.Osoba)osoba.Clone();

            Assert.NotSame(osoba, kopia);
            Assert.Equal(osoba.ToString(), kopia.ToString());
            kopia.Imię = "Ola";
            kopia.Wiek = 1;
            Assert.Equal("Ewa", osoba.Imię);
            Assert.Equal(40, osoba.Wiek);
            Assert.Throws<NullReferenceException>(() => LINQtoObjects.Osoba.OsobaPusta.Clone());
        }
    }

    public class TestyBazyDanych
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test here starts with no database
        /// file.
        /// </summary>
        public TestyBazyDanych() => Pomocnicy.UsuńBazę();

        [Fact]
        public void ZapisaneDaneSąPoPonownymOtwarciu()
        {
            using (BazaDanychOsób baza = new BazaDanychOsób())
                baza.DodajOsobę(Pomocnicy.NowaOsoba("Jan", "Gdańsk"));
            // Releasing pooled connections makes the second instance read the data back from the
            // file.
            SqliteConnection.ClearAllPools();

            using (BazaDanychOsób baza = new BazaDanychOsób())
            {
                Osoba osoba = Assert.Single(baza.Osoby);
                Assert.Equal("Jan", osoba.Imię);
                Assert.Equal("Gdańsk", osoba.Adres.Miasto);
            }
        }

        [Fact]
        public void DodajOsobęDajeKolejnyIdIWłasnyAdres()
        {
            using BazaDanychOsób baza = new BazaDanychOsób();
            Assert.Equal(1, baza.DodajOsobę(Pomocnicy.NowaOsoba("A", "Gdańsk")));
            // Ids 1 to 5 are added; after 3 and 4 are removed the next Id is still 6, one past the
            // highest, and gaps are not filled.
            for (int i = 2; i <= 5; i++)
                baza.DodajOsobę(Pomocnicy.NowaOsoba("A", "Gdańsk"));
            baza.UsuńOsobę(3);
            baza.UsuńOsobę(4);
            Assert.Equal(6, baza.DodajOsobę(Pomocnicy.NowaOsoba("B", "Sopot")));

            // After the highest Id is removed, it is given again, with the new person's address.
            baza.UsuńOsobę(6);
            Assert.Equal(6, baza.DodajOsobę(Pomocnicy.NowaOsoba("C", "Gdynia")));
            // The reused Id carries the new person's address, Gdynia, not the removed one's.
            Assert.Equal("Gdynia", baza[6].Adres.Miasto);
        }

        [Fact]
        public void PobierzOsobęDajeKopięZAdresemLubOsobęPustą()
        {
            using BazaDanychOsób baza = new BazaDanychOsób();
            int id = baza.DodajOsobę(Pomocnicy.NowaOsoba("Jan", "Gdańsk"));

            Osoba osoba = baza.PobierzOsobę(id);
            Assert.Equal(id, osoba.Id);
            Assert.Equal("Jan", osoba.Imię);
            // The address comes back under the person's Id, with NumerMieszkania still null.
            Assert.Equal(new Adres { Id = id, Miasto = "Gdańsk", Ulica = "Długa", NumerDomu = 7 }, osoba.Adres);
            osoba.Imię = "Zmienione";
            Assert.Equal("Jan", baza[id].Imię);
            // An unknown Id returns the shared OsobaPusta instance itself.
            Assert.Same(Osoba.OsobaPusta, baza.PobierzOsobę(99));
        }

        [Fact]
        public void ZmianaDanychZachowujeIdAZłyIdNiczegoNieZmienia()
        {
            using BazaDanychOsób baza = new BazaDanychOsób();
            int id = baza.DodajOsobę(Pomocnicy.NowaOsoba("Jan", "Gdańsk"));
            Osoba noweDane = Pomocnicy.NowaOsoba("Ewa", "Sopot");
            // The Id in the new data is ignored: the person keeps the Id used in the indexer.
            noweDane.Id = 42;

            baza[id] = noweDane;
            Osoba osoba = baza[id];
            Assert.Equal(id, osoba.Id);
            Assert.Equal("Ewa", osoba.Imię);
            Assert.Equal("Sopot", osoba.Adres.Miasto);

            Osoba[] przed = baza.Osoby;
            baza.ZmieńDaneOsoby(99, Pomocnicy.NowaOsoba("Ola", "Hel"));
            // Assert.Equal compares the two freshly read arrays element by element with
            // Osoba.Equals, so this checks that no field changed.
            Assert.Equal(przed, baza.Osoby);
        }

        [Fact]
        public void UsuńOsobęUsuwaTylkoZnanyId()
        {
            using BazaDanychOsób baza = new BazaDanychOsób();
            baza.DodajOsobę(Pomocnicy.NowaOsoba("Jan", "Gdańsk"));
            baza.DodajOsobę(Pomocnicy.NowaOsoba("Ewa", "Sopot"));

            baza.UsuńOsobę(99);
            Assert.Equal([1, 2], baza.IdentyfikatoryOsób);
            baza.UsuńOsobę(1);
            Assert.Equal([2], baza.IdentyfikatoryOsób);
        }

        [Fact]
        public void ListyCzytaneNaNowoIWyświetlanePoJednejWLinii()
        {
            using BazaDanychOsób baza = new BazaDanychOsób();
            baza.DodajOsobę(Pomocnicy.NowaOsoba("Jan", "Gdańsk"));
            baza.DodajOsobę(Pomocnicy.NowaOsoba("Ewa", "Sopot"));

            Assert.Equal(["Gdańsk", "Sopot"], baza.Osoby.Select(osoba => osoba.Adres.Miasto));
            Assert.Equal(["Gdańsk", "Sopot"], baza.Adresy.Select(adres => adres.Miasto));
            Assert.Equal([1, 2], baza.IdentyfikatoryOsób);
            // Each read of Osoby builds new objects, so changing one does not reach the next read.
            baza.Osoby[0].Imię = "Zmienione";
            Assert.Equal("Jan", baza.Osoby[0].Imię);

            string wyjście = Pomocnicy.Wypisane(() => Rozszerzenia.Wyświetl(baza.Adresy));
            // A null NumerMieszkania prints as nothing after its label.
            Assert.Equal(
                "Id: 1 Miasto: Gdańsk Ulica: Długa Numer domu: 7 Numer mieszkania: " + Environment.NewLine +
                "Id: 2 Miasto: Sopot Ulica: Długa Numer domu: 7 Numer mieszkania: " + Environment.NewLine, wyjście);
        }

        [Fact]
        public void EqualsPorównujeWszystkiePolaRazemZAdresem()
        {
            Osoba osoba = Pomocnicy.NowaOsoba("Jan", "Gdańsk");
            Assert.Equal(Pomocnicy.NowaOsoba("Jan", "Gdańsk"), osoba);
            Assert.NotEqual(Pomocnicy.NowaOsoba("Jan", "Sopot"), osoba);
            // The two addresses differ only in NumerMieszkania, so Equals must include it.
            Assert.NotEqual(new Adres { Id = 1 }, new Adres { Id = 1, NumerMieszkania = 2 });
        }
    }
}
