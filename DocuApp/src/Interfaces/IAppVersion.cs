/*
 * Platform service contract returning the app's version string and its build number.
 */
namespace DocuApp.Interfaces {
  public interface IAppVersion {
    string GetVersion();

    int GetBuild();
  }
}
