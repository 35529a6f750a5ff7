// Starts the game on the stand-ins and hands standard input to the text device.
using System;
using System.IO;

namespace Example {
  public static class Program {
    public static void Main() {
      Host.Build(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "cheese-game"));
      Host.Run(Console.In, Console.Out);
    }
  }
}
