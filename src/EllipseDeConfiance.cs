using System.Collections.Generic;
using UnityEngine;

///<summary>
///Classe permettant de calculer une ellipse de confiance pour chaque courbe, ainsi qu'une multitude de paramètres liées aux calculs
///</summary>
public class EllipseDeConfiance : MonoBehaviour
{
    /// <summary>
    /// Index de la séquence/capteur
    /// </summary>
    public int index;
    /// <summary>
    /// Listes de tous les points
    /// </summary>
    private List<Vector2> data = new List<Vector2>();
    /// <summary>
    /// Liste des points qui seront dessiné
    /// </summary>
    private List<Vector2> drawPoints = new List<Vector2>();
    /// <summary>
    /// Listes des points X, Y 
    /// </summary>
    private List<float> X = new List<float>(), Y = new List<float>();
    /// <summary>
    /// LineRenderer qui dessinera l'ellipse
    /// </summary>
    private UnityEngine.UI.Extensions.UILineRenderer lr_ellipse;
    /// <summary>
    /// Surface de l'ellipse
    /// </summary>
    public float surface;
    /// <summary>
    /// Longueur quadratique du trajet que la cible à parcouru lors de la séquence
    /// </summary>
    public float longueurQuad;
    /// <summary>
    /// Vitesse moyenne de la cible lors de la séquence
    /// </summary>
    public float vitesseMoy;
    /// <summary>
    /// Stabilité du moyen et bas corps en position debout
    /// </summary>
    public float stabilite;


    // Déclaration de toutes les variables intermédiaires utilisées dans les calculs
    public int N;
    public float SomX;
    public float SomY;
    public float SomXcarre;
    public float SomYcarre;
    public float SomXY;
    public float longueurGrandAxe;
    public float longueurPetitAxe;
    public float varianceGrandAxe;
    public float variancePetitAxe;
    public float varianceX, varianceY, covariance;
    public float racineSuperieure, racineInferieure, pente, apa;
    public float Xmean, Ymean;
    /// <summary>
    /// Rayon entier du plateau de la balance
    /// </summary>
    public const float rayonPlateau = 280.0f;


    
    /// <summary>
    /// Centre de l'ellipse en coordonnées réelles
    /// </summary>
    private Vector2 EllipseCenterReel;
    /// <summary>
    /// Centre de l'ellipse en coordonnées du plateau de la balance (réduites donc)
    /// </summary>
    private Vector2 EllipseCenterReduit;
    /// <summary>
    /// Angle de rotation de l'ellipse
    /// </summary>
    public float angleRotation;
    /// <summary>
    /// Extremum en X+Y de la courbe utilisé pour calculer l'angle de rotation de l'ellipse
    /// </summary>
    public Vector2 extremumMax = new Vector2(), extremumMin = new Vector2();

    void Start()
    {
    }

    void Update()
    {
    }
   
    /// <summary>
    /// Calcule tous les paramètres de l'ellipse de confiance d'une courbe ainsi que les points à dessiner
    /// </summary>
    /// <param name="id">Index de la courbe qu'on traite (entre 0 et 5)</param>
    public void CalcAllAndDraw(int id)
    {
        index = id;                                                             // On récupère l'index qu'on traitera
        lr_ellipse = DataManager.instance.getEllipseLineRenderer(id);           // On récupère son LineRenderer associé
        // Bails out when the trace has fewer than two points, because the sample variances divide
        // by N - 1 and a single point would divide by zero.
        if (DataManager.instance != null && DataManager.instance.getGoodData(index).Count > 1)
        {
            // The three lists are cleared before refilling so that an earlier call on this
            // component cannot leave stale points behind.
            drawPoints.Clear();                                                 // On reset la liste des points à dessiner au cas où elle ne serait pas vide
            X.Clear();                                                          // Reset des listes X, Y
            Y.Clear();
            data = DataManager.instance.getGoodData(index);                     // On récupère les points de la courbe traitée depuis le DataManager
            N = data.Count;                                                     // Récupération de la taille de la liste des points
        }
        else
            return;
        if (data != null && N > 1)
        {
            FillTableXY();                                                      // Rempli les liste X, Y avec la data récupérée précédemment

            // The means must be computed before CalcCenters and AffichageEllipse, since both read
            // Xmean and Ymean.
            CalcMeans();                                                        // Calcul les moyennes X, Y
            CalcCenters();                                                      // Calcul le centre de l'ellipse (réel et réduit)

            // Une partie des calculs nécessaires résidait à calculer la somme de X
            SomX = Somme(X);
            // La somme de Y
            SomY = Somme(Y);
            // La somme des valeurs de X au carré
            SomXcarre = SommeCarre(X);
            // Somme des valeurs de Y au carré
            SomYcarre = SommeCarre(Y);
            // Somme des produits X*Y
            SomXY = SommeMult(X, Y);

            // Order matters: the variances need the sums above, the slope needs the variances, the
            // axis variances need the slope and apa, and the lengths and surface follow from
            // those.
            CalcVariancesXYCovariance();                                        // Calcul des variances X et Y et de la covariance
            CalcPenteApa();                                                     // Calcul de la pente et de son apa (perpendiculaire)
            CalcVariancesAxes();                                                // Calcul des variances des axes principaux
            CalcLongueursAxes();                                                // Calcul des longueurs des axes principaux
            CalcSurface();                                                      // Calcul de la surface de l'ellipse


            // The angle is computed before the ellipse points because AffichageEllipse rotates
            // every point by angleRotation.
            AngleEllipse();                                                     // Calcul de l'angle de rotation de l'ellipse
            AffichageEllipse();                                                 // Calcul des points de l'ellipse
            // Stabilite runs after CalcSurface and may lower surface to the area of the reference
            // circle, so surface is read after this call.
            LongQuad();                                                         // Calcul de la longueur quadratique d'une courbe
            VitessMoy();                                                        // Calcul de la vitesse moyenne du trajet (longueurQuad/tempsSequence)
            Stabilite();                                                        // Calcul de la stabilité du trajet

            // A copy is handed over so that clearing drawPoints on the next call does not change
            // what the DataManager holds.
            DataManager.instance.setEllipse(index, new List<Vector2>(drawPoints));          // Sauvegarde des points de l'ellipse pour la prochaine fois
        }
    }
    /// <summary>
    /// Permet de convertir une liste de vecteur2 en 2 listes de float
    /// </summary>
    private void FillTableXY()
    {
        if (data != null && data.Count > 0)
        {
            for (int i = 0; i < N; i++)
            {
                X.Add(data[i].x);
                Y.Add(data[i].y);
            }
        }
    }

    /// <summary>
    /// Calcul des moyennes de X et de Y
    /// </summary>
    private void CalcMeans()
    {
        Xmean = 0;
        Ymean = 0;
        for (int i = 0; i < N; i++)
        {
            Xmean += X[i];
            Ymean += Y[i];
        }
        Xmean /= N;
        Ymean /= N;
    }

    /// <summary>
    /// Détermination du centre de l'ellipse
    /// </summary>
    private void CalcCenters()
    {
        EllipseCenterReel.x = Xmean;
        EllipseCenterReel.y = Ymean;

        // 0.523599 rad = 30 degrés. L'angle entre les 2 capteurs est de 60 degrés, soit Math.PI/3
        EllipseCenterReduit.x = Xmean / (rayonPlateau * Mathf.Cos(0.523599f));
        EllipseCenterReduit.y = -Ymean / rayonPlateau;
    }

    /// <summary>
    /// Calcul de la pente et de son apa ( α) à partir des variances et de la covariance.
    /// </summary>
    private void CalcPenteApa()
    {
        // With zero covariance, X and Y are uncorrelated and the axes line up with the coordinate
        // axes, so the slope is taken as 0 and the quadratic below is skipped.
        if (covariance == 0)
        {
            pente = 0;
            apa = -1000000;
        }
        else
        {
            // The slope solves m² + r·m − 1 = 0 with r = (varX − varY) / cov. Its two roots always
            // multiply to −1, so they are perpendicular slopes.
            float racineDiscriminant = (varianceX - varianceY) / covariance;
            float sol1 = -racineDiscriminant / 2 + Mathf.Sqrt(racineDiscriminant * racineDiscriminant + 4) / 2;
            float sol2 = -racineDiscriminant / 2 - Mathf.Sqrt(racineDiscriminant * racineDiscriminant + 4) / 2;
            if (sol1 > sol2)
            {
                racineSuperieure = sol1;
                racineInferieure = sol2;
            }
            else
            {
                racineSuperieure = sol2;
                racineInferieure = sol1;
            }

            // The root is chosen by the sign of the covariance. For example, with varX = varY and
            // cov > 0, r is 0 and the roots are ±1; cov > 0 keeps the lower root, −1.
            if (covariance < 0)
            {
                pente = racineSuperieure;
            }
            else
            {
                pente = racineInferieure;
            }

            // apa is the slope perpendicular to pente. A zero slope would make −1/pente infinite,
            // so a large finite sentinel is used instead.
            if (pente != 0)
            {
                apa = (-1) / pente;
            }
            else
            {
                // Valeur très grande, quasi maximum atteignable avec des valeurs très petites
                apa = -1000000;
            }
        }
    }

    /// <summary>
    /// Calcul des variances de X, de Y et de la covariance entre X et Y
    /// </summary>
    private void CalcVariancesXYCovariance()
    {
        // Sample variance and covariance use the computational form (Σx² − (Σx)²/N)/(N − 1). This
        // needs N > 1, which CalcAllAndDraw guarantees.
        varianceX = (SomXcarre - SomX * SomX / N) / (N - 1);
        varianceY = (SomYcarre - SomY * SomY / N) / (N - 1);
        covariance = (SomXY - SomX * SomY / N) / (N - 1);
    }

    /// <summary>
    /// Calcul des variances des 2 axes principaux de l'ellipse 
    /// </summary>
    private void CalcVariancesAxes()
    {
        // Abs keeps the variances non-negative so that the square roots in CalcLongueursAxes never
        // return NaN.
        varianceGrandAxe = Mathf.Abs((pente * pente * varianceX - 2 * pente * covariance + varianceY) / (pente * pente + 1));
        variancePetitAxe = Mathf.Abs((apa * apa * varianceX - 2 * apa * covariance + varianceY) / (apa * apa + 1));
    }

    /// <summary>
    /// Calcul des longueurs des axes principaux
    /// </summary>
    private void CalcLongueursAxes()
    {
        // The factor 4.6 multiplies each axis variance before the square root. For example, a
        // variance of 1 gives an axis length of about 2.14.
        longueurGrandAxe = Mathf.Sqrt(4.6f * varianceGrandAxe);
        longueurPetitAxe = Mathf.Sqrt(4.6f * variancePetitAxe);
    }

    /// <summary>
    /// Calcul de l'aire de l'ellipse de confiance
    /// </summary>
    private void CalcSurface()
    {
        // This uses π·a·b: the axis lengths are the half-axes of the 90 % ellipse (4.6 is the chi²
        // value for 90 % with two degrees of freedom), as AffichageEllipse draws them.
        surface = Mathf.PI * longueurGrandAxe * longueurPetitAxe;
    }

    /// <summary>
    /// Une longueur quadratique de parcours est la distance cumulée entre les différents échantillons de données du centre des pressions 
    /// Elle correspond donc à la longueur parcourue par la trace des pressions durant un parcours.
    /// </summary>
    /// <returns></returns>
    private float CalcLongueurQuadratique()
    {
        float lQ = 0;
        for (int i = 1; i < N; i++)
        {
            lQ += Mathf.Sqrt((X[i] - X[i - 1]) * (X[i] - X[i - 1]) + (Y[i] - Y[i - 1]) * (Y[i] - Y[i - 1]));
        }

        return lQ;
    }

    /// <summary>
    /// Fonction réalisant la somme d'une liste de floats
    /// </summary>
    /// <param name="list">Liste à sommer</param>
    /// <returns>Somme des éléments de la liste</returns>
    private float Somme(List<float> list)
    {
        if (list != null)
        {
            float somme = 0;
            for (int i = 0; i < list.Count; i++)
            {
                somme += list[i];
            }
            return somme;
        }
        return 0;

    }

    /// <summary>
    /// Fonction réalisant la somme des carrés de chaque élement d'une liste de floats
    /// </summary>
    /// <param name="list">Liste à sommer</param>
    /// <returns>Somme des carrés de chaque éléments de la liste</returns>
    private float SommeCarre(List<float> list)
    {
        if (list != null)
        {
            float somme = 0;
            for (int i = 0; i < list.Count; i++)
            {
                somme += (list[i] * list[i]);
            }
            return somme;
        }
        return 0;

    }

    /// <summary>
    /// Fonction réalisant la somme des multiplications entre chaque couple X, Y
    /// </summary>
    /// <param name="list">Liste X</param>
    /// <param name="list2">Liste Y</param>
    /// <returns>Somme des produits X*Y</returns>
    private float SommeMult(List<float> list, List<float> list2)
    {
        float somme = 0;
        if (list != null)
        {
            for (int i = 0; i < list.Count; i++)
            {
                somme += (list[i] * list2[i]);
            }
        }
        return somme;
    }

    /// <summary>
    ///  On ajoute à la liste drawPoints toutes les positions éparpillées autour du centre de l'ellipse
    /// </summary>
    private void AffichageEllipse()
    {
        if (drawPoints != null)
        {
            // The step is 0.01π, which gives about 200 points. Because of float accumulation, the
            // last point may fall just short of 2π.
            for (float t = 0; t <= 2 * Mathf.PI; t += 0.01f * Mathf.PI)
            {
                // angleRotation is stored in degrees and converted to radians here. The value does
                // not change inside the loop.
                var cosA = Mathf.Cos(Mathf.PI / 180 * angleRotation); var sinA = Mathf.Sin(Mathf.PI / 180 * angleRotation);
                var x = Xmean + longueurGrandAxe * Mathf.Cos(t) * cosA - longueurPetitAxe * Mathf.Sin(t) * sinA;
                var y = Ymean + longueurGrandAxe * Mathf.Cos(t) * sinA + longueurPetitAxe * Mathf.Sin(t) * cosA;
                drawPoints.Add(new Vector2(x, y));

            }
            // drawPoints is not cleared in this method, so it relies on CalcAllAndDraw clearing it
            // first.
            lr_ellipse.Points = drawPoints.ToArray();
        }

    }

    /// <summary>
    /// Calcul de l'angle de rotation de l'ellipse
    /// </summary>
    private void AngleEllipse()
    {
        // Calcule des extremums en diffusant un cercle pour voir quel point se situe le plus loin dans les extremums x^2 et y^2
        List<Vector2> data_tmp = new List<Vector2>(data);
        Vector2 origin = new Vector2(Xmean, Ymean);
        data_tmp.Sort(delegate (Vector2 x, Vector2 y)
        {
            // The comparison takes y against x, so the sort is descending: index 0 is the point
            // farthest from the origin.
            return Vector2.Distance(y, origin).CompareTo(Vector2.Distance(x, origin));
        });
        // This uses a copy so that the sorts never reorder the trace held in data.
        extremumMax = data_tmp[0];

        // On effectue ensuite la recherche de l'autre extremum en partant du max est calculé précédemment pour plus de precisions
        origin = extremumMax;
        data_tmp.Sort(delegate (Vector2 x, Vector2 y)
        {
            return Vector2.Distance(y, origin).CompareTo(Vector2.Distance(x, origin));
        });
        extremumMin = data_tmp[0];

        // Calcul de l'angle de rotation entre le vecteur extremumMin - extremumMax et l'axe des abscisses.
        List<Vector2> max = data_tmp.GetRange(0, data_tmp.Count / 2);
        List<Vector2> min = data_tmp.GetRange((data_tmp.Count - 1) / 2 + 1, data_tmp.Count / 2);
        Vector2 averageMax = new Vector2(0, 0);
        Vector2 averageMin = new Vector2(0, 0);
        for (int i = 0; i < max.Count; i++)
        {
            averageMax += max[i];
        }
        for (int i = 0; i < min.Count; i++)
        {
            averageMin += min[i];
        }
        // Dividing by Count is safe here because N > 1 makes each half hold at least one point.
        // With an odd count the middle point belongs to neither half.
        averageMax /= max.Count;
        averageMin /= min.Count;

        // Atan2 gives the signed angle between -180 and 180. The expression maps it into
        // [0, 180): for example, -30 becomes (-30 + 360) % 180 = 150.
        angleRotation = (Mathf.Atan2((averageMax - averageMin).y, (averageMax - averageMin).x) * Mathf.Rad2Deg + 360) % 180;
    }

    /// <summary>
    /// Longueur quadratique totale de la courbe
    /// </summary>
    private void LongQuad()
    {
        float lQ = 0;
        for (int i = 1; i < N; i++)
        {
            lQ += Mathf.Sqrt((X[i] - X[i - 1]) * (X[i] - X[i - 1]) + (Y[i] - Y[i - 1]) * (Y[i] - Y[i - 1]));
        }
        longueurQuad = lQ;
    }

    /// <summary>
    /// On calcul la vitesse moyenne de la courbe
    /// </summary>
    private void VitessMoy()
    {
        if (longueurQuad != 0)
        {
            // This is only computed when there is a path length. Otherwise vitesseMoy keeps its
            // previous value, which avoids 0/0 but can leave a stale speed.
            vitesseMoy = longueurQuad / DataManager.instance.getTempsSequence();
        }
    }

    /// <summary>
    /// Calcul de la stabilité par rapport à un cercle de référence
    /// </summary>
    private void Stabilite()
    {
        // The reference disc has radius 1/3, so its area is about 0.349.
        float cercleUnite = UnityEngine.Mathf.PI * UnityEngine.Mathf.Pow(0.33333334f, 2);

        // Capping surface at the disc area keeps stabilite within 0 to 100. Note that this
        // overwrites the public surface value.
        if (surface > cercleUnite)
        {
            surface = cercleUnite;
        }

        // Example: a surface of 0.1745 gives round(100 × 0.5) = 50.
        stabilite = UnityEngine.Mathf.Round(100 * (cercleUnite - surface) / cercleUnite);
    }

    /// <summary>
    /// Supression des listes pour libérer de la mémoire
    /// </summary>
    public void Clear()
    {
        data.Clear();
        drawPoints.Clear();
        // lr_ellipse is only assigned by CalcAllAndDraw, so it can be null if Clear is called
        // first.
        if (lr_ellipse != null)
        {
            lr_ellipse.Clear();
        }

    }

    /// <summary>
    /// Normalisation des valeurs de la courbe, pas utilisé maintenant, faisait partie des anciens tests
    /// </summary>
    private void Normalize()
    {
        if (drawPoints != null && drawPoints.Count > 1)
        {
            for (int i = 0; i < drawPoints.Count; i++)
            {
                drawPoints[i] = new Vector2((drawPoints[i].x + 1) / 2, (drawPoints[i].y + 1) / 2);
            }
        }
    }

}
