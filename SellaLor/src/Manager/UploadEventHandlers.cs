/*
 * Declares delegate types for upload and indexing events; two take typed arguments and three take
 * plain EventArgs.
 */
using SellaLor.Model.Resource;
using System;

namespace SellaLor.Manager
{
    public delegate void IndexedEventHandler(object sender, IndexedEventArgs e);
    public delegate void IndexingEventHandler(object sender, EventArgs e);
    public delegate void PartUploadedEventHandler(object sender, PartUploadedEventArgs e);
    public delegate void UploadedEventHandler(object sender, EventArgs e);
    public delegate void UploadingEventHandler(object sender, EventArgs e);
}
