using System;
using Autodesk.Revit.DB;

namespace Welvidor.SymbolUtils.Utility
{
  //  One named transaction on a document. rollBack may be called whether or not the transaction
  //  was started, and always returns false, so a caller can return its result as a failure.
  internal class CTransaction : IDisposable
  {
    Transaction m_transaction = null;

    public CTransaction(Document document, string name)
    {
      m_transaction = new Transaction(document, name);
    }

    public bool start()
    {
      return m_transaction.Start() == TransactionStatus.Started;
    }

    public bool commit()
    {
      if (m_transaction.GetStatus() != TransactionStatus.Started)
        return false;
      return m_transaction.Commit() == TransactionStatus.Committed;
    }

    public bool rollBack()
    {
      if (m_transaction.GetStatus() == TransactionStatus.Started)
        m_transaction.RollBack();
      return false;
    }

    //  A transaction still open here is rolled back.
    public void Dispose()
    {
      rollBack();
      m_transaction.Dispose();
    }
  }
}
