/* Stand-in for the maker's native CVTOOLSlib, which can't be had here: only the functions this
 * project calls, doing the work on their input. Built with gcc into libCVTOOLSlib.so, which Mono
 * loads for CVTOOLSlib.dll. No licence can be had: CVTOOLS_Init answers the demo state. */
#include <math.h>
#include <stdlib.h>
#include <string.h>

enum {
    CV_INVALID_ITEM_ID_ERROR = -19, CV_UNRECOGNIZED_ITEM_TYPE_ERROR = -15,
    CV_INDEX_OUT_OF_BOUND_ERROR = -14, CV_LIB_NOT_INITED_ERROR = -13, CV_MAX_N_ITEMS_ERROR = -12,
    CV_GENERIC_ERROR = -1, CV_NO_ERROR = 0, CV_DEMO_LICENSE_NO_ERROR = 10
};
enum { CV_IP = 0, CV_PM = 1 };

typedef struct { int u0, v0, width, height; } cv_roi;

/* cvip_edge_detection_parameters and cvip_gb_edge_detection_parameters share this layout. */
typedef struct {
    int threshold;
    int use_subpixel_refinement, subpixel_refinement_win;
    int use_edge_smoothing, edge_smoothing_win;
    int use_roi;
    cv_roi roi;
    int use_time_bound, max_millisec;
    int normalize_point_distance;
    double point_distance;
} edge_parameters;

typedef struct { double min_score; int max_n_matches; } cvpm_match_parameters;

typedef struct { double *uu, *vv; int *lengths; int n_points, n_edges; } edge_set;
typedef struct { double alpha, tx, ty, score; int hits, exact, order; } match;
typedef struct { edge_set edges; cv_roi roi; match *matches; int n_matches; } model;
typedef struct { int type; edge_set edges; model **models; int n_models; } item;

#define MAX_ITEMS 1024
static item *items[MAX_ITEMS];
static int n_items, inited;

int CVTOOLS_Init(const char *license_filename) {
    (void)license_filename;
    inited = 1;
    return CV_DEMO_LICENSE_NO_ERROR;
}

int CVTOOLS_NewItem(int *item_id_out, int type_in, void *init_parameters_in) {
    (void)init_parameters_in;
    if (!inited) return CV_LIB_NOT_INITED_ERROR;
    if (type_in != CV_IP && type_in != CV_PM) return CV_UNRECOGNIZED_ITEM_TYPE_ERROR;
    if (n_items == MAX_ITEMS) return CV_MAX_N_ITEMS_ERROR;
    items[n_items] = calloc(1, sizeof(item));
    items[n_items]->type = type_in;
    *item_id_out = n_items++;
    return CV_NO_ERROR;
}

static item *find_item(int id, int type) {
    return (id >= 0 && id < n_items && items[id]->type == type) ? items[id] : NULL;
}

static model *find_model(int pm_id, int model_id) {
    item *pm = find_item(pm_id, CV_PM);
    return (pm && model_id >= 0 && model_id < pm->n_models) ? pm->models[model_id] : NULL;
}

static void set_edges(edge_set *e, const double *uu, const double *vv, const int *lengths, int npp, int nedges) {
    free(e->uu); free(e->vv); free(e->lengths);
    e->uu = malloc(sizeof(double) * (npp + 1));
    e->vv = malloc(sizeof(double) * (npp + 1));
    e->lengths = malloc(sizeof(int) * (nedges + 1));
    memcpy(e->uu, uu, sizeof(double) * npp);
    memcpy(e->vv, vv, sizeof(double) * npp);
    memcpy(e->lengths, lengths, sizeof(int) * nedges);
    e->n_points = npp;
    e->n_edges = nedges;
}

static void get_edges(const edge_set *e, double *uu, double *vv, int *lengths) {
    memcpy(uu, e->uu, sizeof(double) * e->n_points);
    memcpy(vv, e->vv, sizeof(double) * e->n_points);
    memcpy(lengths, e->lengths, sizeof(int) * e->n_edges);
}

/* ---- Edge detection ---------------------------------------------------------------------- */

static int *gray_image(const unsigned char *im, int w, int h, int depth, int step) {
    int *g = malloc(sizeof(int) * w * h);
    for (int v = 0; v < h; v++)
        for (int u = 0; u < w; u++) {
            const unsigned char *p = im + (size_t)v * step + (size_t)u * depth;
            g[v * w + u] = depth == 1 ? p[0] : (p[0] + p[1] + p[2]) / 3;
        }
    return g;
}

/* Clips the region searched for edge points to the image (and to the ROI when it is used). */
static void search_area(const edge_parameters *p, int w, int h, int *u0, int *v0, int *u1, int *v1) {
    *u0 = 0; *v0 = 0; *u1 = w; *v1 = h;
    if (!p->use_roi) return;
    if (p->roi.u0 > *u0) *u0 = p->roi.u0;
    if (p->roi.v0 > *v0) *v0 = p->roi.v0;
    if (p->roi.u0 + p->roi.width < *u1) *u1 = p->roi.u0 + p->roi.width;
    if (p->roi.v0 + p->roi.height < *v1) *v1 = p->roi.v0 + p->roi.height;
}

static const int du8[8] = { 1, 0, -1, 0, 1, -1, -1, 1 };
static const int dv8[8] = { 0, 1, 0, -1, 1, 1, -1, -1 };

/* Walks from (u, v) through unvisited marked 8-neighbours, storing the points it passes. */
static int walk(unsigned char *mark, int w, int h, int u, int v, int *pu, int *pv) {
    int n = 0;
    for (;;) {
        int k;
        for (k = 0; k < 8; k++) {
            int nu = u + du8[k], nv = v + dv8[k];
            if (nu >= 0 && nv >= 0 && nu < w && nv < h && mark[nv * w + nu]) {
                u = nu; v = nv;
                mark[v * w + u] = 0;
                pu[n] = u; pv[n] = v; n++;
                break;
            }
        }
        if (k == 8) return n;
    }
}

/* Chains the marked pixels into 8-connected polylines, each in walking order. */
static void chain_edges(edge_set *e, unsigned char *mark, int w, int h) {
    int n_marked = 0;
    for (int i = 0; i < w * h; i++) n_marked += mark[i];
    double *uu = malloc(sizeof(double) * (n_marked + 1));
    double *vv = malloc(sizeof(double) * (n_marked + 1));
    int *lengths = malloc(sizeof(int) * (n_marked + 1));
    int *fu = malloc(sizeof(int) * (n_marked + 1)), *fv = malloc(sizeof(int) * (n_marked + 1));
    int *bu = malloc(sizeof(int) * (n_marked + 1)), *bv = malloc(sizeof(int) * (n_marked + 1));
    int npp = 0, nedges = 0;
    for (int v = 0; v < h; v++)
        for (int u = 0; u < w; u++) {
            if (!mark[v * w + u]) continue;
            mark[v * w + u] = 0;
            int nf = walk(mark, w, h, u, v, fu, fv);
            int nb = walk(mark, w, h, u, v, bu, bv);
            for (int i = nb - 1; i >= 0; i--) { uu[npp] = bu[i]; vv[npp] = bv[i]; npp++; }
            uu[npp] = u; vv[npp] = v; npp++;
            for (int i = 0; i < nf; i++) { uu[npp] = fu[i]; vv[npp] = fv[i]; npp++; }
            lengths[nedges++] = nf + nb + 1;
        }
    set_edges(e, uu, vv, lengths, npp, nedges);
    free(uu); free(vv); free(lengths); free(fu); free(fv); free(bu); free(bv);
}

int CVIP_DetectEdges_ThresholdBased(int ip_id, const unsigned char *image, int width, int height,
                                    int depth, int step, int format, const edge_parameters *p) {
    (void)format;
    item *ip = find_item(ip_id, CV_IP);
    if (!ip) return CV_INVALID_ITEM_ID_ERROR;
    int *g = gray_image(image, width, height, depth, step);
    unsigned char *mark = calloc((size_t)width * height, 1);
    int u0, v0, u1, v1;
    search_area(p, width, height, &u0, &v0, &u1, &v1);
    for (int v = v0; v < v1; v++)
        for (int u = u0; u < u1; u++) {
            int c = g[v * width + u];
            if (c < p->threshold) continue;
            for (int k = 0; k < 4; k++) {
                int nu = u + du8[k], nv = v + dv8[k];
                if (nu >= 0 && nv >= 0 && nu < width && nv < height && g[nv * width + nu] < p->threshold) {
                    mark[v * width + u] = 1;
                    break;
                }
            }
        }
    chain_edges(&ip->edges, mark, width, height);
    free(g); free(mark);
    return CV_NO_ERROR;
}

int CVIP_DetectEdges_GradientBased(int ip_id, const unsigned char *image, int width, int height,
                                   int depth, int step, int format, const edge_parameters *p) {
    (void)format;
    item *ip = find_item(ip_id, CV_IP);
    if (!ip) return CV_INVALID_ITEM_ID_ERROR;
    int *g = gray_image(image, width, height, depth, step);
    double *mag = calloc((size_t)width * height, sizeof(double));
    int *gx = calloc((size_t)width * height, sizeof(int)), *gy = calloc((size_t)width * height, sizeof(int));
    unsigned char *mark = calloc((size_t)width * height, 1);
    for (int v = 1; v < height - 1; v++)
        for (int u = 1; u < width - 1; u++) {
            const int *r0 = g + (v - 1) * width + u, *r1 = r0 + width, *r2 = r1 + width;
            int x = (r0[1] + 2 * r1[1] + r2[1]) - (r0[-1] + 2 * r1[-1] + r2[-1]);
            int y = (r2[-1] + 2 * r2[0] + r2[1]) - (r0[-1] + 2 * r0[0] + r0[1]);
            gx[v * width + u] = x; gy[v * width + u] = y;
            mag[v * width + u] = sqrt((double)x * x + (double)y * y);
        }
    int u0, v0, u1, v1;
    search_area(p, width, height, &u0, &v0, &u1, &v1);
    if (u0 < 1) u0 = 1;
    if (v0 < 1) v0 = 1;
    if (u1 > width - 1) u1 = width - 1;
    if (v1 > height - 1) v1 = height - 1;
    for (int v = v0; v < v1; v++)
        for (int u = u0; u < u1; u++) {
            int i = v * width + u, x = gx[i], y = gy[i], ax = abs(x), ay = abs(y), off;
            if (mag[i] < p->threshold) continue;
            if (ay * 5 <= ax * 2) off = 1;                     /* gradient along u */
            else if (ax * 5 <= ay * 2) off = width;            /* gradient along v */
            else off = (x > 0) == (y > 0) ? width + 1 : width - 1;
            /* Largest along the gradient; of two equal neighbours the first one along it wins. */
            if (mag[i] > mag[i - off] && mag[i] >= mag[i + off]) mark[i] = 1;
        }
    chain_edges(&ip->edges, mark, width, height);
    free(g); free(mag); free(gx); free(gy); free(mark);
    return CV_NO_ERROR;
}

int CVIP_GetEdgesInfos(int ip_id, int *n_edges_out, int *n_points_out) {
    item *ip = find_item(ip_id, CV_IP);
    if (!ip) return CV_INVALID_ITEM_ID_ERROR;
    *n_edges_out = ip->edges.n_edges;
    *n_points_out = ip->edges.n_points;
    return CV_NO_ERROR;
}

int CVIP_GetEdges(int ip_id, double *uu, double *vv, int *lengths, int *types) {
    item *ip = find_item(ip_id, CV_IP);
    if (!ip) return CV_INVALID_ITEM_ID_ERROR;
    get_edges(&ip->edges, uu, vv, lengths);
    memset(types, 0, sizeof(int) * ip->edges.n_edges);
    return CV_NO_ERROR;
}

/* ---- Pattern matching -------------------------------------------------------------------- */

int CVPM_LearnNewModel_UV(int pm_id, int *model_id_out, const double *uu, const double *vv,
                          const int *lengths, int npp, int nedges, const void *lpars) {
    (void)lpars;
    item *pm = find_item(pm_id, CV_PM);
    if (!pm) return CV_INVALID_ITEM_ID_ERROR;
    if (npp <= 0) return CV_GENERIC_ERROR;
    double minu = uu[0], maxu = uu[0], minv = vv[0], maxv = vv[0];
    for (int i = 1; i < npp; i++) {
        minu = fmin(minu, uu[i]); maxu = fmax(maxu, uu[i]);
        minv = fmin(minv, vv[i]); maxv = fmax(maxv, vv[i]);
    }
    double cu = 0.5 * (minu + maxu), cv = 0.5 * (minv + maxv);
    model *m = calloc(1, sizeof(model));
    set_edges(&m->edges, uu, vv, lengths, npp, nedges);
    for (int i = 0; i < npp; i++) { m->edges.uu[i] -= cu; m->edges.vv[i] -= cv; }
    m->roi.u0 = (int)floor(minu - cu);
    m->roi.v0 = (int)floor(minv - cv);
    m->roi.width = (int)ceil(maxu - cu) - m->roi.u0 + 1;
    m->roi.height = (int)ceil(maxv - cv) - m->roi.v0 + 1;
    pm->models = realloc(pm->models, sizeof(model *) * (pm->n_models + 1));
    pm->models[pm->n_models] = m;
    *model_id_out = pm->n_models++;
    return CV_NO_ERROR;
}

int CVPM_GetModelEdgesInfos(int pm_id, int model_id, int *n_edges_out, int *n_points_out) {
    model *m = find_model(pm_id, model_id);
    if (!m) return CV_INVALID_ITEM_ID_ERROR;
    *n_edges_out = m->edges.n_edges;
    *n_points_out = m->edges.n_points;
    return CV_NO_ERROR;
}

int CVPM_GetModelEdges_UV(int pm_id, int model_id, double *uu, double *vv, int *lengths) {
    model *m = find_model(pm_id, model_id);
    if (!m) return CV_INVALID_ITEM_ID_ERROR;
    get_edges(&m->edges, uu, vv, lengths);
    return CV_NO_ERROR;
}

int CVPM_GetModelROI(int pm_id, int model_id, int *u0, int *v0, int *width, int *height) {
    model *m = find_model(pm_id, model_id);
    if (!m) return CV_INVALID_ITEM_ID_ERROR;
    *u0 = m->roi.u0; *v0 = m->roi.v0; *width = m->roi.width; *height = m->roi.height;
    return CV_NO_ERROR;
}

/* Best first: more model points near the scene, then more exactly on it, then found earlier. */
static int by_score(const void *a, const void *b) {
    const match *x = a, *y = b;
    if (x->hits != y->hits) return y->hits - x->hits;
    if (x->exact != y->exact) return y->exact - x->exact;
    return x->order - y->order;
}

int CVPM_MatchModel_UV(int pm_id, int model_id, const double *uu, const double *vv,
                       const int *lengths, int npp, int nedges, cvpm_match_parameters mpars) {
    (void)lengths; (void)nedges;
    model *m = find_model(pm_id, model_id);
    if (!m) return CV_INVALID_ITEM_ID_ERROR;
    m->n_matches = 0;
    int n = m->edges.n_points;
    if (npp <= 0 || n <= 0) return CV_NO_ERROR;

    double radius = 1.0;
    for (int i = 0; i < n; i++) radius = fmax(radius, hypot(m->edges.uu[i], m->edges.vv[i]));

    /* Scene grid over the points' bounding box, with a margin that holds every turned model point
     * of an origin inside that box: near marks the 3x3 neighbourhood of every scene point, on the
     * scene points themselves. */
    int u_min = (int)lround(uu[0]), u_max = u_min, v_min = (int)lround(vv[0]), v_max = v_min;
    for (int i = 0; i < npp; i++) {
        int u = (int)lround(uu[i]), v = (int)lround(vv[i]);
        if (u < u_min) u_min = u;
        if (u > u_max) u_max = u;
        if (v < v_min) v_min = v;
        if (v > v_max) v_max = v;
    }
    int pad = (int)ceil(radius) + 2, ou = u_min - pad, ov = v_min - pad;
    int gw = u_max - u_min + 1 + 2 * pad, gh = v_max - v_min + 1 + 2 * pad;
    unsigned char *near = calloc((size_t)gw * gh, 1), *on = calloc((size_t)gw * gh, 1);
    for (int i = 0; i < npp; i++) {
        int u = (int)lround(uu[i]) - ou, v = (int)lround(vv[i]) - ov;
        on[v * gw + u] = 1;
        for (int dv = -1; dv <= 1; dv++)
            for (int du = -1; du <= 1; du++) near[(v + dv) * gw + u + du] = 1;
    }

    /* Model points in a scattered order, so that a poor pose runs out of allowed misses soon. */
    int *order = malloc(sizeof(int) * n), stride = (int)(n * 0.618) | 1;
    while (n > 1 && stride > 1 && n % stride == 0) stride += 2;
    for (int i = 0; i < n; i++) order[i] = (int)(((long)i * stride) % n);
    int n_angles = 4 * (int)ceil(2.0 * M_PI * radius / 4.0);
    int need = (int)ceil(mpars.min_score * n - 1e-9), allowed = n - need;
    if (need < 1) allowed = n - 1;

    int *offset = malloc(sizeof(int) * n);
    match *cand = NULL;
    int n_cand = 0, cap = 0;
    for (int a = 0; a < n_angles; a++) {
        double alpha = 2.0 * M_PI * a / n_angles, c = cos(alpha), s = sin(alpha);
        for (int k = 0; k < n; k++) {
            int i = order[k];
            offset[k] = (int)lround(s * m->edges.uu[i] + c * m->edges.vv[i]) * gw
                      + (int)lround(c * m->edges.uu[i] - s * m->edges.vv[i]);
        }
        for (int tv = pad - 1; tv <= gh - pad; tv++)
            for (int tu = pad - 1; tu <= gw - pad; tu++) {
                const unsigned char *o_near = near + tv * gw + tu, *o_on = on + tv * gw + tu;
                int misses = 0, k;
                for (k = 0; k < n && misses <= allowed; k++) misses += !o_near[offset[k]];
                if (misses > allowed) continue;
                if (n_cand == cap) { cap = cap ? 2 * cap : 256; cand = realloc(cand, sizeof(match) * cap); }
                match *x = &cand[n_cand];
                x->hits = n - misses;
                x->exact = 0;
                for (k = 0; k < n; k++) x->exact += o_on[offset[k]];
                x->alpha = alpha; x->tx = tu + ou; x->ty = tv + ov;
                x->score = (double)x->hits / n;
                x->order = n_cand++;
            }
    }
    qsort(cand, n_cand, sizeof(match), by_score);

    /* A weaker pose near a kept one is the same match again. */
    double min_dist = 0.5 * (m->roi.width < m->roi.height ? m->roi.width : m->roi.height);
    free(m->matches);
    m->matches = malloc(sizeof(match) * (mpars.max_n_matches > 0 ? mpars.max_n_matches : 1));
    for (int i = 0; i < n_cand && m->n_matches < mpars.max_n_matches; i++) {
        int kept = 1;
        for (int j = 0; j < m->n_matches && kept; j++)
            if (hypot(cand[i].tx - m->matches[j].tx, cand[i].ty - m->matches[j].ty) < min_dist) kept = 0;
        if (kept) m->matches[m->n_matches++] = cand[i];
    }
    free(cand); free(near); free(on); free(order); free(offset);
    return CV_NO_ERROR;
}

int CVPM_GetNMatches(int pm_id, int model_id, int *n_out) {
    model *m = find_model(pm_id, model_id);
    if (!m) return CV_INVALID_ITEM_ID_ERROR;
    *n_out = m->n_matches;
    return CV_NO_ERROR;
}

int CVPM_GetMatch(int pm_id, int model_id, int match_id, double *alpha_rad_out, double *T_out,
                  double *scale_out, double *H_out, double *score_out) {
    model *m = find_model(pm_id, model_id);
    if (!m) return CV_INVALID_ITEM_ID_ERROR;
    if (match_id < 0 || match_id >= m->n_matches) return CV_INDEX_OUT_OF_BOUND_ERROR;
    const match *x = &m->matches[match_id];
    double c = cos(x->alpha), s = sin(x->alpha);
    *alpha_rad_out = x->alpha;
    T_out[0] = x->tx; T_out[1] = x->ty;
    *scale_out = 1.0;
    H_out[0] = c; H_out[1] = -s; H_out[2] = x->tx;
    H_out[3] = s; H_out[4] = c;  H_out[5] = x->ty;
    H_out[6] = 0; H_out[7] = 0;  H_out[8] = 1;
    *score_out = x->score;
    return CV_NO_ERROR;
}

/* ---- Maths ------------------------------------------------------------------------------- */

int CVMATHMatrixMultiply(double *AB, const double *A, int Arows, int Acols,
                         const double *B, int Brows, int Bcols) {
    if (Acols != Brows) return CV_GENERIC_ERROR;
    for (int r = 0; r < Arows; r++)
        for (int c = 0; c < Bcols; c++) {
            double sum = 0.0;
            for (int k = 0; k < Acols; k++) sum += A[r * Acols + k] * B[k * Bcols + c];
            AB[r * Bcols + c] = sum;
        }
    return CV_NO_ERROR;
}

int CVMATHTransformPoint(double *t_px, double *t_py, double px, double py, const double *H) {
    double z = H[6] * px + H[7] * py + H[8];
    *t_px = (H[0] * px + H[1] * py + H[2]) / z;
    *t_py = (H[3] * px + H[4] * py + H[5]) / z;
    return CV_NO_ERROR;
}

int CVMATHTransformPoints(double *t_xx, double *t_yy, const double *xx, const double *yy, int npp,
                          const double *H) {
    for (int i = 0; i < npp; i++) CVMATHTransformPoint(&t_xx[i], &t_yy[i], xx[i], yy[i], H);
    return CV_NO_ERROR;
}
