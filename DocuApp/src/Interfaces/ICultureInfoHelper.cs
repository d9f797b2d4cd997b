/*
 * Platform contract for looking up a culture by name, reading the current one and applying one to
 * the running thread.
 */
using System.Globalization;

namespace DocuApp.Interfaces {
  public interface ICultureInfoHelper {
    CultureInfo GetCultureInfo(string name);

    void SetThreadCultureInfo(CultureInfo cultureInfo);

    CultureInfo GetCurrentCultureInfo();
  }
}
