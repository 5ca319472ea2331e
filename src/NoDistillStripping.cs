/*
 * Three states named Searching, Removing and Complete, numbered 0, 1 and 2.
 */
namespace CosmosVirtualPrinter
{
   public enum NoDistillStripping
   {
      Searching,
      Removing,
      Complete
   }
}
