/*
 * Fills the table "quotes" of the base "example" with three quotes, replacing anything it held,
 * then reads the table back and prints each record's id, name and price on its own line.
 */
using System;
using System.Collections.Generic;

namespace COM.QuotationDataBase.Example
{
    public class Quote
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public decimal Price { get; set; }
    }

    /// <summary>
    /// Stores a few quotes, reads them back and prints them.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            // Id is left at its default of 0 in each quote; only the name and price are set.
            var quotes = new List<Quote>
            {
                new Quote { Name = "steel", Price = 512.5m },
                new Quote { Name = "copper", Price = 9310m },
                new Quote { Name = "zinc", Price = 2740.25m },
            };

            OprateDataBase.Instance.ReloadTable(quotes, "example", "quotes");

            foreach (Quote quote in OprateDataBase.Instance.FindByTable<Quote>("example", "quotes"))
            {
                Console.WriteLine("{0} {1} {2}", quote.Id, quote.Name, quote.Price);
            }
        }
    }
}
