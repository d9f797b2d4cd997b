/*
 * Platform service contract for reading an asset by file name, checking connectivity and showing a
 * toast message.
 */
using System;

namespace DocuApp.Interfaces {
  public interface IAssets {
    String GetAsset(String file);

    bool isOnline();

    void showToast(String msg);
  }
}
