/*
 * Stand-in for the TSA2012 dongle's driver DLL (TSA2012API.dll), mapped to libTSA2012API.so with
 * <dllmap> in the program's config. It acts as the driver and the dongle together:
 *   - Run_Sweep keeps the sweep settings and starts sweeping; Stop_Sweep stops.
 *   - Receive_Data_From_Dongle returns the sweep in blocks of at most 61 points (first point
 *     index, count, levels in dBm), one block about every 20 ms, and starts again at point 0
 *     after the last block. While stopped it returns 0 at once with no data.
 *   - The spectrum is a noise floor around -90 dBm plus a tone shaped by the RBW (Gaussian,
 *     3 dB down at RBW/2 off the tone). The tone comes from the environment variable
 *     TSA_TEST_SIGNAL="<frequency Hz>,<level dBm>" (default "1000000000,-30").
 *   - Output_Serial_Number returns 0: this driver has no serial number of its own.
 * Only one dongle is simulated; the handle is not used.
 */
#include <math.h>
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <unistd.h>

#define EXPORT __attribute__((visibility("default")))
#define BLOCK_POINTS 61
#define BLOCK_DELAY_US 20000
#define NOISE_DBM -90.0

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static int running;
static double start_hz, step_hz, rbw_hz;
static uint32_t points, next_point;
static unsigned int seed = 12345;

static void test_signal(double *freq, double *level)
{
    const char *text = getenv("TSA_TEST_SIGNAL");
    *freq = 1e9;
    *level = -30.0;
    if (text)
    {
        char *end;
        double f = strtod(text, &end);
        if (end != text && *end == ',')
        {
            *freq = f;
            *level = strtod(end + 1, NULL);
        }
    }
}

/* Power (mW) of a noise sample: exponentially distributed around the floor. */
static double noise_mw(void)
{
    double u = (rand_r(&seed) + 1.0) / ((double)RAND_MAX + 2.0);
    return pow(10.0, NOISE_DBM / 10.0) * -log(u);
}

EXPORT uint8_t Run_Sweep(intptr_t handle, uint32_t start_frequency, uint32_t step, uint32_t sweep_points, uint32_t rbw,
                         uint32_t sweep_time, int32_t amplitude, uint8_t external_attenuator)
{
    (void)handle; (void)sweep_time; (void)amplitude; (void)external_attenuator;
    pthread_mutex_lock(&lock);
    start_hz = start_frequency * 10.0;
    step_hz = step;
    rbw_hz = rbw ? rbw : (step ? step : 1);
    /* The dongle sweeps an odd number of points (Protocol.TSA2012.Get_Actual_Points). */
    points = sweep_points % 2 ? sweep_points : sweep_points + 1;
    next_point = 0;
    running = 1;
    pthread_mutex_unlock(&lock);
    return 0; /* Everything_OK */
}

EXPORT uint8_t Stop_Sweep(intptr_t handle)
{
    (void)handle;
    pthread_mutex_lock(&lock);
    running = 0;
    pthread_mutex_unlock(&lock);
    return 0;
}

EXPORT uint8_t Receive_Data_From_Dongle(intptr_t handle, int32_t *id, double *data, int32_t *length)
{
    (void)handle;
    pthread_mutex_lock(&lock);
    int run = running;
    pthread_mutex_unlock(&lock);
    if (!run)
        return 0;

    usleep(BLOCK_DELAY_US);

    double tone_hz, tone_dbm;
    test_signal(&tone_hz, &tone_dbm);

    pthread_mutex_lock(&lock);
    if (!running)
    {
        pthread_mutex_unlock(&lock);
        return 0;
    }
    uint32_t first = next_point;
    uint32_t count = points - first < BLOCK_POINTS ? points - first : BLOCK_POINTS;
    for (uint32_t i = 0; i < count; i++)
    {
        double f = start_hz + (first + i) * step_hz;
        double x = (f - tone_hz) / (rbw_hz / 2.0);
        double tone_mw = pow(10.0, (tone_dbm - 3.0103 * x * x) / 10.0);
        data[i] = 10.0 * log10(noise_mw() + tone_mw);
    }
    next_point = first + count >= points ? 0 : first + count;
    pthread_mutex_unlock(&lock);

    *id = (int32_t)first;
    *length = (int32_t)count;
    return 1;
}

EXPORT uint8_t Output_Serial_Number(uint8_t *path, uint8_t *serial_number)
{
    (void)path; (void)serial_number;
    return 0;
}
