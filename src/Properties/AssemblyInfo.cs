// The tests reach the game's internal rules (table lookups, scene data, battle HUD) directly.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Bow.Tests")]
