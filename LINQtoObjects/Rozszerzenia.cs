/*
 * Prints each element of a sequence on its own console line via its ToString.
 */
using System;
using System.Collections.Generic;

namespace LINQtoObjects
{
    static class Rozszerzenia{
        public static void Wyświetl<T>(this IEnumerable<T> list){
            foreach (var item in list)
            {
                Console.WriteLine(item);
            }
        }
    }
}
