/*
 * Platform barcode scanner contract: Scan completes with a string result, and a binding context
 * can be set.
 */
using System.Threading.Tasks;

namespace DocuApp.Interfaces {
  public interface IBarcodeScan {
    object BindingContext { get; set; }

    Task<string> Scan();
  }
}
