/*
 * Keeps the Oracle connection and report-service client given to its constructor in public fields,
 * as they are.
 */
using System.Data.OracleClient;
using ProcessDomain;

namespace IntexDB
{
    public class INTEXDBC
    {
        public OracleConnection OracleDB;
        public IntexReptServBLClient proxy;

        public INTEXDBC(OracleConnection OracleDB, IntexReptServBLClient proxy)
        {
            this.OracleDB = OracleDB;
            this.proxy = proxy;
        }
    }
}
