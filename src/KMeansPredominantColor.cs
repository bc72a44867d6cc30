/*
 * Finds numClusters representative colours of a texture by k-means clustering over its opaque
 * pixels. Compute turns each pixel with alpha above 0.5 into a five-value tuple: r, g and b, plus
 * x and y scaled by the texture size. It passes the tuples to Cluster, which standardizes each
 * column, seeds the assignments with a fixed seed, then alternates UpdateMeans and
 * UpdateClustering until no tuple moves, a cluster would empty, or a pass limit is hit. Compute
 * then groups the original pixels by their final cluster, sorts the groups by size and averages
 * each group's colour.
 */
using System.Collections.Generic;
using UnityEngine;

public class KMeansPredominantColor {
    public struct ProcessData {
        public int x;
        public int y;
        public Color color;

        //通过颜色确保像素距离近
        public double Distance(ProcessData other) {
            double distance = System.Math.Sqrt((x - other.x) * (x - other.x) + (y - other.y) * (y - other.y));
            //ColorDistance
            double colorDistance = System.Math.Sqrt((color.r - other.color.r) * (color.r - other.color.r)
                + (color.g - other.color.g) * (color.g - other.color.g) + (color.b - other.color.b) * (color.b - other.color.b));

            return distance * colorDistance;
        }
    }

    /// <summary>
    /// Returns numClusters colours, each the plain RGB average of one cluster's pixels; the Color
    /// constructor used sets alpha to 1.
    /// </summary>
    public static Color[] Compute(Texture2D inputTexture, int numClusters) {
        List<ProcessData> pixels = new List<ProcessData>();
        for (int x = 0; x < inputTexture.width; x++) {
            for (int y = 0; y < inputTexture.height; y++) {
                Color color = inputTexture.GetPixel(x, y);

                // Pixels with alpha of 0.5 or less are left out, so transparent areas never affect
                // the colours.
                if (color.a > 0.5f) {
                    pixels.Add(new ProcessData() { color = color, x = x, y = y });
                }
            }
        }

        int numTuples = pixels.Count;
        double[][] rawData = new double[numTuples][];

        //只是转化一下
        for (int i = 0; i < pixels.Count; ++i) {
            // Position is scaled to the range 0 to below 1 by texture size, so location takes part
            // in clustering alongside colour; for example, x 32 in a 64-wide texture gives 0.5.
            rawData[i] = new double[5] { pixels[i].color.r, pixels[i].color.g, pixels[i].color.b, (double)pixels[i].x / inputTexture.width, (double)pixels[i].y / inputTexture.height };
        }

        // Cluster reads data[0] and seeds one tuple per cluster, so at least numClusters opaque
        // pixels are needed; it returns one cluster index per tuple, in the same order as pixels.
        int[] clustering = Cluster(rawData, numClusters); // semi-random initialization

        List<List<ProcessData>> processed = new List<List<ProcessData>>();

        Color[] result = new Color[numClusters];

        for (int k = 0; k < numClusters; ++k) {
            processed.Add(new List<ProcessData>());

            //确定哪个位置属于哪一类
            for (int i = 0; i < numTuples; ++i) {
                int colorTuple = clustering[i];

                if (colorTuple != k) {
                    continue;
                }

                processed[k].Add(pixels[i]);
            }
        }

        // Sorts by size, smallest first, so result[0] is the colour of the smallest cluster and
        // result[numClusters - 1] that of the largest.
        processed.Sort((a, b) => { return a.Count - b.Count; });

        
        for (int k = 0; k < numClusters; ++k) {
            processed.Add(new List<ProcessData>());
            float r = 0;
            float g = 0;
            float b = 0;

            int pixelCount = processed[k].Count;
            for (int i = 0; i < pixelCount; ++i) {
                r += processed[k][i].color.r;
                g += processed[k][i].color.g;
                b += processed[k][i].color.b;
            }

            // pixelCount is never zero here, because each cluster starts with one tuple and
            // UpdateClustering rejects any proposal that would empty one.
            r /= pixelCount;
            g /= pixelCount;
            b /= pixelCount;

            result[k] = new Color(r, g, b);
        }

        return result;
    }

    #region Private methods

    /// <summary>
    /// Works on standardized copies of the columns, so the caller's rawData stays as it was.
    /// </summary>
    static int[] Cluster(double[][] rawData, int numClusters) {
        double[][] data = Normalized(rawData);

        bool changed = true; // was there a change in at least one cluster assignment?
        bool success = true; // were all means able to be computed? (no zero-counts)

        // init clustering semi-randomly (at least one tuple in each cluster)
        int[] clustering = InitClustering(data.Length, numClusters, 0);

         

        double[][] means = Allocate(numClusters, data[0].Length);
        // Pass limit; for example, 1000 tuples allow up to 10000 rounds.
        int maxCount = data.Length * 10;
        int ct = 0;

        //自动分类
        while (changed == true && success == true && ct < maxCount) {
            ++ct;
            success = UpdateMeans(data, clustering, means);
            changed = UpdateClustering(data, clustering, means);
        }
        return clustering;
    }

    // Normalized() standardizes a raw data to have mean 0 and SD 1.
    static double[][] Normalized(double[][] rawData) {
        double[][] result = new double[rawData.Length][];

        for (int i = 0; i < rawData.Length; ++i) {
            result[i] = new double[rawData[i].Length];
            System.Array.Copy(rawData[i], result[i], rawData[i].Length);
        }

        //标准化， 减去平均值，除以 方差 得到期望0 方差维1的值
        for (int col = 0; col < result[0].Length; ++col) {
            double sum = 0.0;
            int index = 0;
            for (index = 0; index < result.Length; ++index) {
                sum += result[index][col];
            }
            double mean = sum / result.Length;
            double sum2 = 0.0;
            for (int index1 = 0; index1 < result.Length; ++index1) {
                sum2 += (result[index1][col] - mean) * (result[index1][col] - mean);
            }
            double sd = System.Math.Sqrt(sum2 / result.Length);
            if (sd == 0.0) {
                sd = 1.0; // constant column: values become 0 instead of NaN
            }
            for (int i = 0; i < result.Length; ++i) {
                result[i][col] = (result[i][col] - mean) / sd;
            }
        }
        return result;
    }

    /// <summary>
    /// The first numClusters tuples get clusters 0 to numClusters - 1 so that none starts empty;
    /// the rest are random but fixed by the seed, so the same input always clusters the same way.
    /// </summary>
    static int[] InitClustering(int numTuples, int numClusters, int seed) {
        System.Random random = new System.Random(seed);
        int[] clustering = new int[numTuples];
        for (int i = 0; i < numClusters; i++)
            clustering[i] = i;
        for (int i = numClusters; i < clustering.Length; i++)
            clustering[i] = random.Next(0, numClusters);
        return clustering;
    }

    static double[][] Allocate(int numClusters, int numColumns) {
        double[][] result = new double[numClusters][];

        for (int i = 0; i < numClusters; ++i) {
            result[i] = new double[numColumns];
        }

        return result;
    }

    // UpdateMeans() computes a mean for each cluster and stores each into matrix means.
    // Returns false if any cluster has zero tuples assigned to it, or true otherwise.
    static bool UpdateMeans(double[][] data, int[] clustering, double[][] means) {
        int numClusters = means.Length;
        int[] clusterCounts = new int[numClusters];
        for (int i = 0; i < data.Length; ++i) {
            int cluster = clustering[i];
            ++clusterCounts[cluster];
        }
        for (int k = 0; k < numClusters; ++k) {
            // Checked before means are reset, so on failure means keeps the previous round's
            // values.
            if (clusterCounts[k] == 0) {
                return false;  // bad clustering. no change to means[][]
            }
        }
        // Reset 初始化均值
        for (int k = 0; k < means.Length; ++k) {
            for (int j = 0; j < means[k].Length; ++j) {
                means[k][j] = 0.0;
            }
        }
        // Accumulate sum 求出当前的簇，把每个数进行求和
        for (int i = 0; i < data.Length; ++i) {
            int cluster = clustering[i]; //该数据属于哪个簇
            // accumulate
            for (int j = 0; j < data[i].Length; ++j) {
                means[cluster][j] += data[i][j]; // accumulate
            }
        }

        //求出平均值
        // Do Divison
        for (int k = 0; k < means.Length; ++k) {
            // each mean-cluster
            for (int j = 0; j < means[k].Length; ++j) {
                means[k][j] /= clusterCounts[k];
            }
        }
        return true;
    }

    // UpdateClustering() returns true if any tuple is assigned to a different cluster, or
    // false if no change. Also returns false if the tuple-to-cluster assignments is bad 
    // (if any cluster has zero tuples assigned to it).
    static bool UpdateClustering(double[][] data, int[] clustering, double[][] means) {
        int numClusters = means.Length;
        bool changed = false; // assume no change to clustering

        // Changes are made on a copy, so clustering is only overwritten when the whole proposal is
        // valid.
        int[] newClustering = new int[clustering.Length]; // proposed result
        System.Array.Copy(clustering, newClustering, clustering.Length);

        double[] distances = new double[numClusters];
        int newClusterID, i, k;
        //计算最接近的类 临近元素聚类
        for (i = 0; i < data.Length; ++i) {
            for (k = 0; k < numClusters; ++k) {
                distances[k] = Distance(data[i], means[k]);
            }

            newClusterID = MinIndex(distances);

            if (newClusterID != newClustering[i]) {
                changed = true;
                newClustering[i] = newClusterID;
            }
        }
        // Returning false both here and on an empty cluster ends the loop in Cluster either way.
        if (changed == false) {
            return false;
        }

        // check proposed clustering[] cluster counts
        //如果聚类出来的结果，一类中没有任何东西那么就直接退出去
        int[] clusterCounts = new int[numClusters];
        for (i = 0; i < data.Length; ++i) {
            int cluster = newClustering[i];
            ++clusterCounts[cluster];
        }

        for (k = 0; k < numClusters; ++k) {
            if (clusterCounts[k] == 0) {
                return false; // bad clustering
            }
        }
        //结果复制到原来的数值中
        System.Array.Copy(newClustering, clustering, newClustering.Length);

        return true; // no problem
    }

    /// <summary>
    /// Euclidean distance over all five columns: three for colour and two for position.
    /// </summary>
    private static double Distance(double[] tuple, double[] mean) {
        double sumSquaredDiffs = 0.0;
        for (int j = 0; j < tuple.Length; ++j) {
            sumSquaredDiffs += System.Math.Pow(tuple[j] - mean[j], 2);
        }
        double result = System.Math.Sqrt(sumSquaredDiffs);

        return result;
    }

    static int MinIndex(double[] distances) {
        int indexOfMin = 0;
        double smallDist = distances[0];
        // Strict less-than keeps the first of equal distances; for example, {3, 1, 1} gives index
        // 1.
        for (int k = 0; k < distances.Length; ++k) {
            if (distances[k] < smallDist) {
                smallDist = distances[k];
                indexOfMin = k;
            }
        }
        return indexOfMin;
    }
    #endregion private methods
}
