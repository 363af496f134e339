/*
 * Runs a console demo: an in-memory list of people is printed as a table, then filtered and sorted
 * with LINQ. A database-backed person store then gets one new person with an address, prints its
 * whole content, and prints that person looked up by the Id it was given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LINQtoObjects;

internal class Program
{
    static void Main()
    {
        List<Osoba> osoby =
        [
            new Osoba { Id = 1, Imię = "Jan", Nazwisko = "Kowalski", NumerTelefonu = 501234567, Wiek = 34 },
            new Osoba { Id = 2, Imię = "Anna", Nazwisko = "Nowak", NumerTelefonu = 602345678, Wiek = 17 },
            new Osoba { Id = 3, Imię = "Piotr", Nazwisko = "Wiśniewski", NumerTelefonu = 703456789, Wiek = 52 }
        ];
        osoby.Wyświetl();
        Console.WriteLine("Pełnoletni według nazwiska:");
        // With the sample data Anna (17) is dropped, leaving Kowalski then Wiśniewski.
        osoby.Where(osoba => osoba.Wiek >= 18).OrderBy(osoba => osoba.Nazwisko).Wyświetl();

        using (LinqToSqlite.BazaDanychOsób bazaDanych = new LinqToSqlite.BazaDanychOsób())
        {
            int idOsoby = bazaDanych.DodajOsobę(new LinqToSqlite.Osoba
            {
                Imię = "Katarzyna",
                Nazwisko = "Zielińska",
                NumerTelefonu = 804567890,
                Wiek = 28,
                Adres = new LinqToSqlite.Adres { Miasto = "Kraków", Ulica = "Floriańska", NumerDomu = 12, NumerMieszkania = 3 }
            });
            Console.WriteLine("Osoby w bazie:");
            LinqToSqlite.Rozszerzenia.Wyświetl(bazaDanych.Osoby);
            Console.WriteLine("Dodana osoba:");
            Console.WriteLine(bazaDanych[idOsoby]);
        }
    }
}
