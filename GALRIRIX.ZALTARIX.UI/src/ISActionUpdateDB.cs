/*
 * Contract for a type exposing a BackgroundWorker that InitWorker sets up.
 */
using System.ComponentModel;

namespace GALRIRIX.ZALTARIX.UI
{
  internal interface ISActionUpdateDB
  {
    BackgroundWorker Worker { get; }

    void InitWorker();
  }
}
