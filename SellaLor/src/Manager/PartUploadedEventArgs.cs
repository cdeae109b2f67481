/*
 * Event data that carries a compressed and an uncompressed byte count; the constructor takes them
 * in that order, and only getters expose them afterward.
 */
using System;

namespace SellaLor.Manager
{

  public class PartUploadedEventArgs : EventArgs
  {

    private long compressedBytes;
    private long uncompressedBytes;

    public PartUploadedEventArgs(long compressedBytes, long uncompressedBytes)
    {
      this.compressedBytes = compressedBytes;
      this.uncompressedBytes = uncompressedBytes;
    }

    public long CompressedBytes
    {
      get { return compressedBytes; }
    }

    public long UncompressedBytes
    {
      get { return uncompressedBytes; }
    }

  }

}
