using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UI = UnityEngine.UI;

/**
    @version 1.0
  */

/// <summary>
/// This script calcluates and creates the polar graph
/// </summary>
public class Polaire : MonoBehaviour
{
    /** @brief attribute for testing
        Attribute only for testing, it allows to change the way angles are calculated
    */
    public int deg;
    /** @brief index of graph
       holds the current index of the sequence being processed
    */
    public int index;
    /** @brief normal
        Unused flag
    */
    public bool normal;
    /** @brief data
        List of all data points
    */
    List<Vector2> data;
    /** @brief drawPoints
        List of all points to be drawn
    */
    List<Vector2> drawPoints;
    /** @brief tableau X
        List containing all the X coordinates
    */
    private List<float> X = new List<float>();
    /** @brief tableau Y
        List containing all the Y coordinates
    */
    private List<float> Y = new List<float>();
    /** @brief N
        Numbers of points in sequence, setup inside loadData()
    */
    public int N;
    /** @brief X_Axis
        Variable holding the X axis graph component instance
    */
    public SensorGraph X_Axis;
    /** @brief Y_Axis
        Variable holding the Y axis graph component instance
    */
    public SensorGraph Y_Axis;
    /** @brief drop down list
        Sequence selection drop down list
    */
    public UI.Dropdown choixIndex;
    /** @brief Xmean
        Mean of the X coordinates of all points
    */
    public float Xmean;
    /** @brief Ymean
        Mean of the Y coordinates of all points
    */
    public float Ymean;
    /** @brief x0
        X coordinate of center
    */
    public float x0;
    /** @brief y0
        Y coordinate of center
    */
    public float y0;
    /** @brief table polaire
        Tab with N*4 values (rho,angles,X,Y)
    */
    public float[,] TabPolaire;
    /// <summary>
    /// Name of object having the average reference
    /// </summary>
    private string referenceAverage;
    /// <summary>
    /// Name of object having the center reference
    /// </summary>
    private string referenceCenter;
    /** @brief max of Y on all sequence
        Maximum of Y coordinates
    */
    public float maxYStab;
    /** @brief min of Y on all sequence
        Minimum of Y coordinates
    */
    public float minYStab;
    /** @brief max of X on all sequence
        Maximum of X coordinates
    */
    public float maxXStab;
    /** @brief min of X on all sequence
        Minimum of X coordinates
    */
    public float minXStab;
    /** @brief maximum distance between all points and center
        Higher distance to center
    */
    public float[] maxDistance;
    /** @brief width of texture
        The width of the final image
    */
    private Vector2 resolution;
    /** @brief image
        The raw image that will display the output
    */
    public UI.RawImage image;

    /** @brief popup
        Popup window that shows up while image is being created
    */
    public GameObject popUp;
   
    /// <summary>
    /// Gets called when the object gets created
    /// Only has a purpose on the first instance
    /// </summary>
    void Start()
    {
        data = new List<Vector2>();
        // One slot per sequence; sequences are numbered from 1, so sequence n uses slot n-1.
        maxDistance = new float[DataManager.instance.getNbSequence()];
        for (int i = 0; i < DataManager.instance.getNbSequence(); i++)
        {
            // Distances are never negative, so any real distance replaces this starting value.
            maxDistance[i] = -10000;
        }
    }

    void OnEnable()
    {
       
         resolution = DataManager.instance.getDimensions();
    }
    /// <summary>
    /// This sets up all the data for a given index such as the max and min coordinates and the max distance
    /// </summary>
    /// <param name="id">The index of the sequence file</param>
    public void CalcMaxMin(int id)
    {

        // The dropdown counts from 0 and sequences count from 1. Passing 0 or less keeps the
        // current index and leaves the dropdown alone.
        if (id > 0)
        {
            index = id;
            choixIndex.value = id - 1;
        }
        // Each first point replaces these starting extremes.
        float max1 = -1000;
        float min1 = 1000;
        float max2 = -1000;
        float min2 = 1000;
        // Refills X and Y from the current index, so index must be set before this call.
        X.Clear();
        Y.Clear();
        loadData();

        for (int i = 0; i < Y.Count; i++)
        {
            if (Y[i] > max1) max1 = Y[i];
            if (Y[i] < min1) min1 = Y[i];
            if (X[i] > max2) max2 = X[i];
            if (X[i] < min2) min2 = X[i];
        }

        DataManager.instance.setMaxStab1(max1);
        DataManager.instance.setMinStab1(min1);
        DataManager.instance.setMaxStab2(max2);
        DataManager.instance.setMinStab2(min2);
        // This sequence's max distance must be stored before SetEchellePolaire.
        DataManager.instance.setMaxPolaire(getMaxDistance());
        DataManager.instance.SetEchellePolaire();
    }

    void Update()
    {
    }

    private void OnApplicationQuit()
    {
        Debug.Log("Destroy textures");
        Destroy(image);
    }

 
    /// <summary>
    /// This calls the load and draw functions (after checking if the image already exists)
    /// </summary>
    public void display()
    {
        popUp.SetActive(false);
        X.Clear();
        Y.Clear();
        // Convert the dropdown's 0-based value into the 1-based sequence number.
        index = choixIndex.value + 1;
        // Passing -1 keeps the index set just above.
        CalcMaxMin(-1);

        // The polar texture is built elsewhere; until it exists, show the popup and poll for it.
        if (DataManager.instance.getImagePolaire(index) == null)
        {
            popUp.SetActive(true);
            // WaitForSecondsRealtime keeps polling even when the time scale is 0.
            StartCoroutine(waitForImage(index));
            
            
        }
        else
        {
            image.texture = DataManager.instance.getImagePolaire(index);
            loadData();
            DrawStabilos();
        }



    }

    private IEnumerator waitForImage(int index)
    {
       // Checks every 0.1 s with no time limit.
       while (DataManager.instance.getImagePolaire(index) == null)
        {
            yield return new WaitForSecondsRealtime(0.1f);
        }
        //Hide loading screen/ icon
        popUp.SetActive(false);
        // The texture now exists, so this call takes the else branch and shows it.
        display(); //when every thread is complete launch the final display
       
    }
   /// <summary>
   /// This is called by the thread when creating the circular graph
   /// </summary>
   /// <param name="index">the index of the sequence file</param>
   /// <param name="tabDataPolaires">The polar coordinates of all points</param>
   /// <param name="fin">an anchor to know when the thread finishes</param>
   /// <param name="col">the colors of the final image</param>
   /// <param name="special">A flag to ignore normalisation</param>
    public void CalcAllAndDraw(int index, float[,] tabDataPolaires, ref bool fin, ref Color[][] col, bool special)
    {
        X.Clear();
        Y.Clear();
        // TabPolaire is supplied by the caller and needs at least N rows and 4 columns (rho,
        // angle, X, Y).
        N = DataManager.instance.getGoodData(index) != null ? DataManager.instance.getGoodData(index).Count : 0;
        if (special)
            Debug.Log("START SPECIAL NORMALISATION "+index);
        else
            Debug.Log("START THREAD POLAIRE "+index);
        TabPolaire=tabDataPolaires ;
        this.index = index;
        loadData();
        // Means, centre, polar table and pixels depend on each other and must run in this order.
        if (data != null && data.Count > 0)
        {
            CalcMeans();
            CalcCenters();
            CalcPolaire();
            Normalize(ref col, special);
            // fin is only set after a non-empty sequence; for an empty one it stays as the caller
            // left it.
            fin = true;
        }
        else
        {
            Debug.Log("data null or < 0 pour l'index "+index);
        }
    }

    /// <summary>
    /// This methods goes throughs all data and inserts them in the X and Y lists and calculate the maximum and minimum values
    /// </summary>
    private void FillTableXY()
    {
      
        // The first point replaces each of these starting values.
        float maxY = -1000;
        float minY = 1000;
        float maxX = -1000;
        float minX = 1000;
        // Appends to X and Y without clearing them, so callers clear both lists first.
        for (int i = 0; i < N; i++)
        {
            X.Add(data[i].x);
            Y.Add(data[i].y);
            if (data[i].y > maxY) maxY = data[i].y;
            if (data[i].y < minY) minY = data[i].y;
            if (data[i].x > maxX) maxX = data[i].x;
            if (data[i].x < minX) minX = data[i].x;
        }
        maxYStab = maxY;
        minYStab = minY;
        maxXStab = maxX;
        minXStab = minX;
    }

    /// <summary>
    /// This method calculates the means of the coordinates
    /// </summary>

    private void CalcMeans()
    {
     
        // Divides by N, so N must be above 0. CalcAllAndDraw checks this before calling.
        Xmean = 0;
        Ymean = 0;
        for (int i = 0; i < N; i++)
        {
            Xmean = Xmean + X[i];
            Ymean = Ymean + Y[i];
        }
        Xmean = Xmean / N;
        Ymean = Ymean / N;
        
    }

    /// <summary>
    /// This method calculates the center of the graph
    /// </summary>
    private void CalcCenters()
    {

        x0 = Xmean;
        y0 = Ymean;
      
    }

    /// <summary>
    /// This method calculates the polar coordinates (angles and distance)
    /// </summary>

    private void CalcPolaire()
    {
       
        try
        {
            float angle = 0;

            for (int i = 0; i < N; i++)
            {
                // Column 0 holds the distance from the centre (rho).
                TabPolaire[i, 0] = Mathf.Sqrt((x0 - X[i]) * (x0 - X[i]) + (y0 - Y[i]) * (y0 - Y[i]));

                if ((X[i] - x0) != 0)
                {
                    // Angle is in degrees, 0 to 360, counter-clockwise from +X. For dx = -1, dy =
                    // 1, atan gives 45 and the result is 135. For dx = 1, dy = -1 the result is
                    // 315.
                    angle = (Mathf.Atan(Mathf.Abs((Y[i] - y0) / (X[i] - x0)))) * Mathf.Rad2Deg;
                    if ((X[i] - x0) < 0 && (Y[i] - y0) >= 0)
                    {
                        angle = 180 - angle;
                    }
                    if ((X[i] - x0) < 0 && (Y[i] - y0) < 0)
                    {
                        angle = 180 + angle;
                    }
                    if ((X[i] - x0) > 0 && (Y[i] - y0) < 0)
                    {
                        angle = 360 - angle;
                    }
                }
                else
                {
                    // A vertical offset gives 90 or 270. A point exactly on the centre gets 90.
                    if ((Y[i] - y0) >= 0)
                    {
                        angle = 90;
                    }
                    else
                    {
                        angle = 270;
                    }
                }
                TabPolaire[i, 1] = angle;
                TabPolaire[i, 2] = X[i];
                TabPolaire[i, 3] = Y[i];
            }
        } catch(Exception e)
        {
            // A TabPolaire smaller than N ends up here and keeps the rows already filled.
            Debug.Log("Bug du calc polaire == "+e);
        }
    }

    /// <summary>
    /// This method loads the points to the lists, and it feeds the points to the sensor graph components
    /// </summary>
    public void loadData()
    {
      

        data = DataManager.instance.getGoodData(index);

        if (data == null)
        {

            Debug.Log("Data null !!!!"+index);

        }

        N = data != null ? data.Count : 0;
        if (X_Axis)
        {
            // Sizes both trace graphs to hold the whole sequence.
            X_Axis.maxPoints = N;

        }

        if (Y_Axis)
        {
            Y_Axis.maxPoints = N;

        }
        FillTableXY();
    }

    /// <summary>
    /// This method contains the loop all pixel of the output image, it calculates the distance of each so that it can paint it
    /// </summary>
    /// <param name="col">the colors of the pixels</param>
    /// <param name="special">a flag to ignore normalisation and get absolute values</param>
    private void Normalize(ref Color[][] col, bool special)
	{
        float max = -1000, min = 1000;
        //Get maximum distance to scale the image
        for (int i = 0; i < TabPolaire.GetLength(0); i++)
        {
            // Distances are divided by √2, the length from (0,0) to (1,1).
            float dist = Vector2.Distance(new Vector2(TabPolaire[i, 2], TabPolaire[i, 3]), new Vector2(x0, y0)) / Vector2.Distance(Vector2.zero,Vector2.one);
            if (dist > max)
                max = dist;
            if (dist < min)
                min = dist;
        }
        //Iterate on pixel width
        for (int i = 0; i < (int)resolution.x; i++)
        {
            //calculates the  precise index of data points for the width i of the texture 
            int index = Mathf.FloorToInt((i / resolution.x) * N);

            //Modulo phase coefficient for interpolation between data points
            float phase = (i % ((1.0f / N) * resolution.x)) / ((1.0f / N) * resolution.x);

            // Pixel column i maps to data point floor(i / width * N). For width 1000 and N 250,
            // column 10 gives point 2. Phase is the position between that point and the next: 10
            // mod 4 is 2, and 2 / 4 = 0.5, so halfway.

            //The pixel width index i refers +-directly to a data point
            //But since there are more pixels than data points, we have to fill the gap
            if (index < (N - 1))
            {
                //previous distance from center
                float v1 = Vector2.Distance(new Vector2(TabPolaire[index, 2], TabPolaire[index, 3]), new Vector2(x0, y0))/ Vector2.Distance(Vector2.zero, Vector2.one);
                //next distance from center
                float v2 = Vector2.Distance(new Vector2(TabPolaire[index + 1, 2], TabPolaire[index + 1, 3]), new Vector2(x0, y0))/ Vector2.Distance(Vector2.zero, Vector2.one);
                //we have the distances from the center of the two data points surrounding the pixel index
                //all we have to do is calculate the distance of the wanted pixel index
                //using a linear progression 
                double value = Mathf.Lerp(v1, v2, phase);
                // Tracks the largest interpolated distance for this sequence; setMaxDistance also
                // raises the global maxAbsolu.
                if (value > getMaxDistance())
                {
                    setMaxDistance((float)value);
                }
                // In special mode every sequence shares the same upper bound, maxAbsolu, so the
                // images can be compared.
                if (special)
                    max = DataManager.instance.maxAbsolu;
                // Maps [min, max] to [0, 0.8] of the column height. For min 0.2, max 1.2 and value
                // 0.7: 0.5 × 0.8 = 0.4. The scaling is skipped when max or min is 0.
                if (max != 0 && min != 0) 
                {
                    value = ((value - min) / (max - min)) * 0.8f;
                }
                
                PaintLine(i, value, TabPolaire[index, 1], ref col);
            }
            else
            {
                // The last data point has no next point, so its distance is used without
                // interpolation.
                float val = Vector2.Distance(new Vector2(TabPolaire[index, 2], TabPolaire[index, 3]), new Vector2(x0, y0)) / Vector2.Distance(Vector2.zero, Vector2.one);
                if (special)
                    max = DataManager.instance.maxAbsolu;
                if (max != 0 && min != 0)
                {
                    val = ((val - min) / (max - min)) * 0.8f;
                }

                PaintLine(i, val, TabPolaire[index, 1], ref col);
            }
          
        
        }
	}
/// <summary>
/// This method takes in the angle and the distance of a pixel and a reference to the color List, so that it can send the colors
/// In the color list you have an array of colors inside an array 
/// </summary>
/// <param name="i">
/// This corresponds to the index in the array of colors
/// </param>
/// <param name="value">
/// The distance of the point from the center (remapped in the range of the image)
/// </param>
/// <param name="angl">
/// The angle of the graph point
/// </param>
/// <param name="col">
/// Reference to the List of all colors
/// </param>
    private void PaintLine(int i, double value, float angl,ref Color[][] col)
    {
        // Negative angles get the 0° colour.
        if (angl < 0)
        {
            angl = 0;
        }
        // col[i] is pixel column i. Its lower floor(value × height) rows are coloured, so value
        // must stay at or below 1 to fit.
        for (int j = 0; j < Mathf.FloorToInt((float)value * resolution.y); j++)
        {
            if (angl>=0 && angl < 90)
            {
                // 0 to 90 goes from green to yellow; 45° gives (0.5, 1, 0).
                col[i][j] = new Color( Mathf.Lerp(0.0f, 1.0f, (angl % 90) / (90)), 1.0f, 0.0f, 1.0f);
            }
            else if (angl >= 90  &&  angl < 180 )
            {
                // 90 to 180 goes from yellow to red.
                col[i][j] = new Color(1.0f, Mathf.Lerp(1.0f, 0.0f, (angl % 90) / (90)), 0.0f, 1.0f);
            }
            else if (angl >= 180 && angl < 270 )
            {
                // 180 to 270 goes from red to blue.
                col[i][j] = new Color(Mathf.Lerp(1.0f, 0.0f, (angl % 90) / (90)), 0.0f, Mathf.Lerp(0.0f, 1.0f, (angl % 90) / (90)), 1);
            }
            else
            {
                // 270 to 360 goes from blue back to green, closing the colour circle.
                col[i][j] = new Color(0.0f, Mathf.Lerp(0.0f, 1.0f, (angl % 90) / (90)), Mathf.Lerp(1.0f, 0.0f, (angl % 90) / (90)), 1);
            }

        }

        // The rest of the column, above the bar, is painted white.
        for (int j = (int)(value * resolution.y); j < resolution.y; j++)
        {
            col[i][j] = Color.white;
        }
    }
    /// <summary>
    /// Trick to test angles with different multipliers for the deg coefficient
    /// </summary>
    /// <param name="val1"></param>
    /// <param name="val2"></param>
    /// <param name="pas"></param>
    /// <returns></returns> the adjusted lerp result to account for artifacts
    public float AntiArtefact(float val1, float val2, float pas)
    {
        // When two angles are more than deg apart, the larger one is lowered by 360 so the blend
        // crosses the 0/360 seam. With deg 180, 350 and 10 become -10 and 10, and pas 0.5 gives 0
        // instead of 180.
        float value = Mathf.Lerp(val1, val2, pas);
        if (Mathf.Abs(val1 - val2) > deg)
        {
            if (val1 > val2)
                val1 -= 360f;
            else
                val2 -= 360f;
            value = Mathf.Lerp(val1, val2, pas);
        }
        return (value);
    }

    /// <summary>
    /// Gets the maximum distance between all points and the center
    /// </summary>
    /// <returns>The max distance</returns>
    private float getMaxDistance()
    {
        // Index 0 means no sequence is selected. The very low return value is exceeded by any
        // distance.
        if (index != 0)
        {
            return (maxDistance[index - 1]);
        }
        else
            return (-1000000000);
    }

    /// <summary>
    /// This updates the max distance inside the DataManager instance and assigns it to the variable of the sequence 
    /// </summary>
    /// <param name="val">the max distance value to be assigned</param>
    private void setMaxDistance(float val)
    {
        // index is 1-based here, while maxDistanceInitializeOne takes a 0-based slot.
        maxDistance[index-1] = val;
        if (val > DataManager.instance.maxAbsolu)
            DataManager.instance.maxAbsolu = val;
    }
    
    /// <summary>
    /// This method draws the point of stabilograms in the middle of the polar graph
    /// </summary>
    public void DrawStabilos()
    {
        //Drawing Stabilos
        for (int i = 0; i < N; i++)
        {
            if (X_Axis)
            {
                
                // Rescales each value from [min, max] to [-1, 1]. With min 2 and max 6, 5 becomes
                // 2 × 3 / 4 - 1 = 0.5.
                X_Axis.AddPoint(((2 * (X[i] - minXStab) / (maxXStab - minXStab)) - 1), -1);
            }
            if (Y_Axis)
            {
                Y_Axis.AddPoint(((2 * (Y[i] - minYStab) / (maxYStab - minYStab)) - 1), -1);
            }
        }
    }

    /// <summary>
    /// This restarts the maximum distances for all sequences
    /// </summary>
    public void maxDistanceInitialize()
    {
        for (int i = 0; i < DataManager.instance.getNbSequence(); i++)
        {
            maxDistance[i] = -10000;
        }
    }

    /// <summary>
    /// This restarts the maximum distance for a single sequence
    /// </summary>
    /// <param name="id">The index of the sequence</param>
    public void maxDistanceInitializeOne(int id)
    {
        // id is the 0-based slot, not the sequence number.
        maxDistance[id] = -10000;
    }

} // class POLAIRE 
