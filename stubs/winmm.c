/* Stand-in for the multimedia timer functions of the Windows winmm.dll that MMTimer and MMSleeper
   call: periodic and one-shot timers whose callback runs on a thread of the timer's own.
   timeKillEvent does not wait for a running callback. Built as libwinmm.dll.so by the stubs project. */
#include <pthread.h>
#include <stdint.h>
#include <time.h>

#define TIME_PERIODIC 1
#define MAX_TIMERS 256
#define MMSYSERR_INVALPARAM 11

typedef void (*TIMECALLBACK)(uint32_t id, uint32_t msg, void *user, uint32_t dw1, uint32_t dw2);

typedef struct
{
    int used;      /* a timer thread runs on this slot */
    int killed;
    uint32_t id;
    uint32_t delay;
    int periodic;
    TIMECALLBACK proc;
    uint32_t user;
} Timer;

static Timer timers[MAX_TIMERS];
static uint32_t generation;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

static void *run(void *arg)
{
    Timer *t = arg;
    struct timespec next;
    clock_gettime(CLOCK_MONOTONIC, &next);
    do
    {
        next.tv_nsec += (long)t->delay * 1000000L;
        next.tv_sec += next.tv_nsec / 1000000000L;
        next.tv_nsec %= 1000000000L;
        while (0 != clock_nanosleep(CLOCK_MONOTONIC, TIMER_ABSTIME, &next, NULL))
        {
        }
        if (__atomic_load_n(&t->killed, __ATOMIC_ACQUIRE))
        {
            break;
        }
        t->proc(t->id, 0, (void *)(uintptr_t)t->user, 0, 0);
    } while (t->periodic && !__atomic_load_n(&t->killed, __ATOMIC_ACQUIRE));
    pthread_mutex_lock(&lock);
    t->used = 0;
    pthread_mutex_unlock(&lock);
    return NULL;
}

uint32_t timeSetEvent(uint32_t delay, uint32_t resolution, TIMECALLBACK proc, uint32_t user, int flags)
{
    uint32_t id = 0;
    pthread_t thread;
    pthread_attr_t attr;
    pthread_attr_init(&attr);
    pthread_attr_setdetachstate(&attr, PTHREAD_CREATE_DETACHED);
    pthread_mutex_lock(&lock);
    for (int i = 0; i < MAX_TIMERS; i++)
    {
        Timer *t = &timers[i];
        if (!t->used)
        {
            *t = (Timer){ 1, 0, (++generation) * MAX_TIMERS + (uint32_t)i, delay, TIME_PERIODIC == (flags & TIME_PERIODIC), proc, user };
            if (0 == pthread_create(&thread, &attr, run, t))
            {
                id = t->id;
            }
            else
            {
                t->used = 0;
            }
            break;
        }
    }
    pthread_mutex_unlock(&lock);
    pthread_attr_destroy(&attr);
    return id;
}

uint32_t timeKillEvent(uint32_t id)
{
    uint32_t result = MMSYSERR_INVALPARAM;
    pthread_mutex_lock(&lock);
    Timer *t = &timers[id % MAX_TIMERS];
    if (t->used && t->id == id)
    {
        __atomic_store_n(&t->killed, 1, __ATOMIC_RELEASE);
        result = 0;
    }
    pthread_mutex_unlock(&lock);
    return result;
}

uint32_t timeBeginPeriod(uint32_t period)
{
    return 0;
}

uint32_t timeEndPeriod(uint32_t period)
{
    return 0;
}
