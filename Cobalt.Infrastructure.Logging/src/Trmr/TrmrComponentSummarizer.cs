/*
 * Collects per-component statistics from log records and, once per wall-clock minute, writes one
 * summary record per component through the "root" logger. Callers feed records through
 * addStatistic on their own threads while Summarize runs as a long-lived loop on a separate
 * thread. The two share the statistics table under its lock. Summarize swaps out and clears the
 * table at each minute boundary, so each summary covers only the records added since the previous
 * one. Setting Stop ends the loop.
 */
using System;
using System.Collections;
using System.Threading;
using System.Collections.Generic;
using log4net;

namespace Cobalt.Infrastructure.Logging.Trmr
{
    /**
    This class summarizes all the statistics for each Vertical Component and logs the aggregated statistics on TRMRTransaction.
    */

    internal class TrmrComponentSummarizer
    {
        private ILog logger;
        /// <summary>
        /// Written by another thread through Stop and read by the loop on every pass, so it is
        /// volatile.
        /// </summary>
        private volatile bool mStopped;
        private Hashtable statistics = new Hashtable();
        /// <summary>
        /// Reused lookup key, so addStatistic does not allocate a key for components it has already
        /// seen.
        /// </summary>
        private CacheKey key = new CacheKey();

        public TrmrComponentSummarizer()
        {
            logger = log4net.LogManager.GetLogger("root");
        }

        public void Summarize() {
            DateTime now = DateTime.UtcNow;
            long lastMillis = (now.Ticks - 621355968000000000L) / TimeSpan.TicksPerMillisecond;
            // The first boundary is the start of the next minute. For example, at 12:34:20.500
            // this is 60000 - 20000 - 500 = 39500 ms, which lands on 12:35:00.000.
            long sleepMillis = 60000 - now.Second * 1000 - now.Millisecond;
            long nextIntervalMillis = lastMillis + sleepMillis;
            while (!mStopped) {
                now = DateTime.UtcNow;
                // Until the boundary is passed, the loop polls every 5 ms.
                if (((now.Ticks - 621355968000000000L) / TimeSpan.TicksPerMillisecond) > nextIntervalMillis) {
                    // This rebuilds the minute that just closed. At 12:35:00.003, startInterval is
                    // 12:34:00.000, timestampDate is 12:34:59.000 and endInterval is 12:34:59.999.
                    DateTime startInterval = now.AddMilliseconds(-60000 - now.Millisecond);
                    DateTime timestampDate = startInterval.AddSeconds(59 - now.Second);
                    DateTime endInterval = timestampDate.AddMilliseconds(999);
                    ComponentStatistic[] stats = null;
                    // The table is copied and cleared under the lock so records can be added again
                    // before the slower logging below runs.
                    lock(statistics) {
                        stats = new ComponentStatistic[statistics.Count];
                        statistics.Values.CopyTo(stats, 0);
                        statistics.Clear();
                    }
                    foreach(ComponentStatistic cs in stats) {
                        LogRecord newRecord = new LogRecord("TRMRTransaction");
                        newRecord.putOverride("timestamp", (now.Ticks - 621355968000000000L) / TimeSpan.TicksPerMillisecond);
                        newRecord.putOverride("date", endInterval.ToLocalTime().ToString());
                        newRecord.put("eventType", "VerticalComponentSummary");
                        newRecord.put("product", cs.getProduct());
                        newRecord.put("businessUnit", cs.getBusinessUnit());
                        newRecord.put("componentName", cs.getComponentName());
                        newRecord.put("numErrors", cs.getErrorCount());
                        newRecord.put("totalOccurrences", cs.getNumOccurrences());
                        newRecord.put("avgElapsedTime", cs.getAvgElapsedTime());
                        newRecord.put("minElapsedTime", cs.getMinElapsedTime());
                        newRecord.put("maxElapsedTime", cs.getMaxElapsedTime());
                        newRecord.put("squareAvgElapsedTime", cs.getSquareAvgElapsedTime());
                        logger.Info(newRecord);
                    }
                    // The boundary moves by exactly one minute, so intervals do not drift with
                    // processing time. The sleep is measured from the now taken before logging.
                    nextIntervalMillis += 60000;
                    int sleeptimeMillis = (int)(nextIntervalMillis - (now.Ticks - 621355968000000000L) / TimeSpan.TicksPerMillisecond);
                    if (sleeptimeMillis > 0) {
                        try {
                            System.Threading.Thread.Sleep(sleeptimeMillis);
                        } catch(Exception) {   }
                    }
                } else {
                    try {
                        System.Threading.Thread.Sleep(5);
                    } catch (Exception) { }
                }
            }
        }

        public void addStatistic(LogRecord lr) {
            String componentName = lr.getValue("componentName");
            long elapsedTime = 0;
            try {
                // If elapsedTime or errorCount is missing or cannot be parsed, the value stays 0
                // and the record is still counted.
                elapsedTime = Int64.Parse(lr.getValue("elapsedTime"));
            } catch(Exception) {   }
            int errorCount = 0;
            try {
                errorCount = Int32.Parse(lr.getValue("errorCount"));
            }catch(Exception) {   }
            String product = lr.getRequestValue(RequestValues.PRODUCT);
            String businessUnit = lr.getRequestValue(RequestValues.BUSINESS_UNIT);
            // The key is product:businessUnit:componentName. A null product or business unit
            // leaves that segment empty, for example ":BU:Comp".
            key.reset();
            if (product != null) {
                key.append(product);
            } 
            key.append(':');
            if (businessUnit != null) {
                key.append(businessUnit);
            }
            key.append(':');
            key.append(componentName);
            key.complete();
            lock(statistics) {
                ComponentStatistic cs = (ComponentStatistic)statistics[key];
                if (cs == null) {
                    cs = new ComponentStatistic(product, businessUnit, componentName);
                    statistics.Add(key, cs);
                    // The table keeps the key instance just stored, so a fresh one replaces the
                    // field before the next reset.
                    key = new CacheKey();
                }
                cs.addStatistic(errorCount, elapsedTime);
            }
        }

        public bool Stop {
            get {
                return mStopped;
            }
            set {
                mStopped = value;
            }
        }

        private class ComponentStatistic {
            private String product;
            private String businessUnit;
            private String componentName;
            private int errorCount;
            private int numOccurrences;
            private long totalElapsedTime;
            private long squareSumElapsedTime;
            /// <summary>
            /// The extremes start at the opposite limits, so the first sample sets both min and
            /// max.
            /// </summary>
            private long maxElapsedTime = Int64.MinValue, minElapsedTime = Int64.MaxValue;

            public ComponentStatistic(String product, String businessUnit, String componentName) {
                this.product = product;
                this.businessUnit = businessUnit;
                this.componentName = componentName;
            }

            public void addStatistic(int errorCount, long elapsedTime) {
                numOccurrences++;
                this.errorCount += errorCount;
                this.totalElapsedTime += elapsedTime;
                if (elapsedTime < minElapsedTime) {
                    minElapsedTime = elapsedTime;
                }
                if (elapsedTime > maxElapsedTime) {
                    maxElapsedTime = elapsedTime;
                }
                this.squareSumElapsedTime += elapsedTime*elapsedTime;
            }

            public String getProduct() {
                return product;
            }

            public String getBusinessUnit() {
                return businessUnit;
            }

            public String getComponentName() {
                return componentName;
            }

            public int getErrorCount() {
                return errorCount;
            }

            public int getNumOccurrences() {
                return numOccurrences;
            }

            public int getAvgElapsedTime() {
                // numOccurrences is at least 1 here, because every instance receives a sample
                // right after creation. For example, samples 10 and 20 give 30 / 2 = 15.
                return (int)(totalElapsedTime / numOccurrences);
            }

            public long getMaxElapsedTime() {
                return maxElapsedTime;
            }

            public long getMinElapsedTime() {
                return minElapsedTime;
            }

            public long getSquareAvgElapsedTime() {
                // This is the mean of the squares, not the square of the mean. For samples 10 and
                // 20 it is (100 + 400) / 2 = 250.
                return squareSumElapsedTime / numOccurrences;
            }
        }
    }
}
