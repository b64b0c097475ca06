/*
 * Accumulates text that arrives in pieces and, after each append, checks it against a list of
 * expected replies, storing the outcome as a status that callers poll. DataBuffer keeps the
 * buffer, the list and the index of a partially matched reply, and its Search() hands each reply
 * to the virtual Search(string), for which DataBufferAt supplies the matching rules. Matched text
 * is left in FoundedData. The stored status feeds back into DataBufferAt's one-character check on
 * the next append.
 */
using System;
using System.IO.Ports;
using System.Text;
using System.Collections.Generic;

namespace ConfRadio {
    public class DataBuffer {
        /// <summary>
        /// Set only by AddData and Initialize; while Search runs it still holds the previous
        /// result, which DataBufferAt reads back through Status.
        /// </summary>
        protected DataStatusEnum status;
        protected StringBuilder data = new StringBuilder( 1024 );
        protected List<string> expectedData = new List<string>();
        /// <summary>
        /// -1 when no reply is partially matched, otherwise the list position of the reply that
        /// last returned Running or Wait.
        /// </summary>
        protected int indexExpected = -1;
        protected string foundedData = String.Empty;

        public DataBuffer( params string[] expected ) {
            Initialize();
            foreach ( string str in expected ) {
                AddExpectedResponse( str );
            }
        }

        public DataStatusEnum Status {
            get { return status; }
        }

        public StringBuilder Data {
            get { return data; }
            set { data = value; }
        }

        public List<string> ExpectedData {
            get { return expectedData; }
        }

        public int IndexExpected {
            get { return indexExpected; }
        }

        public string FoundedData {
            get { return foundedData; }
        }

        /// <summary>
        /// A reply that was partially matched earlier is retried first, and while it is Running or
        /// Wait it stays the only candidate. Otherwise the list is scanned in order, skipping the
        /// remembered index, and a partial match remembers its index. Found leaves indexExpected
        /// unchanged.
        /// </summary>
        public DataStatusEnum Search() {
            foundedData = String.Empty;
            DataStatusEnum ret = DataStatusEnum.None;
            // A retry that returns None falls through to the full scan; if that scan also finds
            // nothing, the remembered index is kept for the next call.
            if ( indexExpected != -1 ) {
                ret = Search( ExpectedData[indexExpected] );
                switch ( ret ) {
                    case DataStatusEnum.Found:
                        return DataStatusEnum.Found;
                    case DataStatusEnum.Running:
                        return ret;
                    case DataStatusEnum.Wait:
                        return ret;
                }
            }
            for ( int i = 0; i < ExpectedData.Count; i++ ) {
                if ( i == indexExpected ) {
                    continue;
                }
                ret = Search( ExpectedData[i] );
                switch ( ret ) {
                    case DataStatusEnum.Found:
                        return DataStatusEnum.Found;
                    case DataStatusEnum.Running:
                    case DataStatusEnum.Wait:
                        // Example: with replies "OK" and "ERROR", if "OK" gives None and "ERROR"
                        // gives Running, indexExpected becomes 1 and the next call tries "ERROR"
                        // first.
                        indexExpected = i;
                        return ret;
                }
            }
            return DataStatusEnum.None;
        }

        public void Initialize() {
            ClearData();
            ClearExpectedResponses();
            indexExpected = -1;
            foundedData = String.Empty;
            status = DataStatusEnum.None;
        }
        #region method
        /// <summary>
        /// Each call rescans the whole buffer since the last ClearData, not just the new text, and
        /// status is assigned only after Search returns.
        /// </summary>
        public void AddData( string data ) {
            this.data.Append( data );
            status = Search();
        }

        public void AddExpectedResponse( string expected ) {
            ExpectedData.Add( expected );
        }

        public void ClearExpectedResponses() {
            ExpectedData.Clear();
        }

        public void ClearData() {
            Data.Remove( 0, data.Length );
        }
        #endregion
        #region offerring
        virtual protected DataStatusEnum Search( string expected ) {
            return DataStatusEnum.None;
        }
        #endregion
    }

    class DataBufferAt : DataBuffer {
        public DataBufferAt( params string[] expected ) : base(expected) { }

        /// <summary>
        /// Reports Found with foundedData set, Running when a reply has started but is not
        /// complete, Wait when the buffer holds a single character, and None otherwise; the
        /// one-character checks may also empty the buffer.
        /// </summary>
        protected override DataStatusEnum Search( string expected ) {
            // handling with special characters
            if ( expected.Length > 1 ) {
                // Matched as the first 'S' with '=' exactly four characters later, ended by the
                // next newline; for "S101=5\r\n" the result is Substring(0, 7 - 0 - 1) = "S101=5",
                // leaving out the character before the newline.
                if ( expected == "S.=" ) {
                    int index = Data.ToString().IndexOf( 'S' );
                    if ( index == -1 ) {
                        return DataStatusEnum.None;
                    }
                    int indexEqual = Data.ToString().IndexOf( '=', index );
                    if ( indexEqual == -1 || indexEqual != index + 4 ) {
                        return DataStatusEnum.Running;
                    }
                    int indexEnd = Data.ToString().IndexOf( '\n', indexEqual );
                    if ( indexEnd != -1 ) {
                        foundedData = Data.ToString().Substring( index, indexEnd - index - 1 );
                        return DataStatusEnum.Found;
                    }
                    return DataStatusEnum.Running;
                }
                else if ( expected == "? " ) {
                    if ( Data.ToString().LastIndexOf( expected ) == -1 )
                        return DataStatusEnum.None;
                    else {
                        foundedData = expected;
                        return DataStatusEnum.Found;
                    }
                }
                int index1 = Data.ToString().LastIndexOf( expected );
                if ( index1 == -1 ) {
                    return DataStatusEnum.None;
                }
                int indexEnd1 = Data.ToString().IndexOf( '\n', index1 );
                if ( indexEnd1 == -1 ) {
                    return DataStatusEnum.Running;
                }
                // The length runs to the end of the whole buffer minus two; for "xx OK\r\n" and
                // reply "OK", index1 is 3 and the length is 7 - 3 - 2 = 2, giving "OK".
                foundedData = Data.ToString().Substring( index1, Data.ToString().Length - index1 - 2 );
                return DataStatusEnum.Found;
            }

            int index2 = Data.ToString().LastIndexOf( expected );
            if ( index2 == -1 ) {
                return DataStatusEnum.None;
            }
            // A previous Wait means the buffer then held one character; if the reply is now the
            // last character, it is accepted.
            if ( Status == DataStatusEnum.Wait && index2 == Data.Length - 1 ) {
                foundedData = expected;
                return DataStatusEnum.Found;
            }

            if ( Data.Length > 1 ) {
                // The reply directly after the last newline, as in "\nO", is Found; a newline
                // after the reply means it belonged to an earlier line, and the whole buffer is
                // discarded.
                int index1 = Data.ToString().LastIndexOf( '\n' );
                if ( index1 != -1 ) {
                    if ( index1 == index2 - 1 ) {
                        foundedData = expected;
                        return DataStatusEnum.Found;
                    }
                    else if ( index1 > index2 ) {
                        Data.Remove( 0, Data.Length );
                        return DataStatusEnum.None;
                    }
                }
                // The same test against '$' in the other direction: the reply directly before the
                // last '$' is Found, while a '$' only before the reply clears the buffer.
                index1 = Data.ToString().LastIndexOf( '$' );
                if ( index1 != -1 ) {
                    if ( index1 == index2 + 1 ) {
                        foundedData = expected;
                        return DataStatusEnum.Found;
                    }
                    else if ( index1 < index2 ) {
                        Data.Remove( 0, Data.Length );
                        return DataStatusEnum.None;
                    }
                }
                if ( expected == "O" ) {
                    foundedData = expected;
                    return DataStatusEnum.Found;
                }
            }
            else {
                // A one-character buffer holding the reply cannot yet be placed against a newline
                // or '$', so the decision is deferred to the next append.
                return DataStatusEnum.Wait;
            }
            
            return DataStatusEnum.None;
        }
        
    }
}
