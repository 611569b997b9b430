/*
 * Holds one consultation and builds it from a JSON object. FromJSONObject reads each field with a
 * callback-based getter, sends missing required fields to FailedGetField and optional ones to
 * FailedOptionalField, then derives the status from which timestamps were parsed. GetTTCPrice
 * turns a price into a rounded amount multiplied by 1.2.
 */
using System;
using System.Globalization;
using UnityEngine;

[Serializable]
public class Consultation {
    public int id;
    public string type;
    public Animal animal;
    /// <summary>
    /// Timestamps that are absent or cannot be parsed stay at DateTime.MinValue, which
    /// FromJSONObject reads as "not reached".
    /// </summary>
    public System.DateTime scheduledAt;
    public DateTime startedAt;
    public DateTime hungUpAt;
    public DateTime finishedAt;
    public string vetFirstname;
    public string vetLastname;
    public string clinicName;
    public Veterinary veterinary;
    public Owner owner;
    public float price;
    public float paymentAmount;
    public float refundAmount;
    public string token;
    public string reference;

    public STATUS status;
    
    /// <summary>
    /// Positive values are multiplied by 1.2 and rounded to two decimals; zero and negative values
    /// come back unchanged. For example, 12.345 gives 14.814, which becomes 1481 hundredths, so
    /// 14.81.
    /// </summary>
    public static float GetTTCPrice(float value) {
        if(value > 0f) {
            value *= 1.2f;
            value = (float)System.Math.Round(value*100f)/100f;
        }
        return value;
    }
    public float GetTTCPrice() {
        return GetTTCPrice(price);
    }

    public enum STATUS {
        REQUESTED,
        SCHEDULED,
        STARTED,
        HANGED,
        FINISHED,
    }

    /// <summary>
    /// The id is passed in separately because the callers take it from the key of the enclosing
    /// JSON object.
    /// </summary>
    public static Consultation FromJSONObject(JSONObject consult, int id) {
        Consultation consultation = new Consultation();
        consultation.id = id;
        consult.GetField("type", (JSONObject type) => {
            consultation.type = JSONUtilities.GetCleanString(type);
        }, JSONUtilities.FailedGetField);
        consult.GetField("animal", (JSONObject animal) => {
            consultation.animal = Animal.FromJSONObject(animal);
        }, JSONUtilities.FailedGetField);
        consult.GetField("scheduldedAt", (JSONObject date) => {
            // Vet details are read only when the scheduled date parses, so an unscheduled
            // consultation has no veterinary or vet names.
            if (System.DateTime.TryParse(JSONUtilities.GetCleanString(date), out consultation.scheduledAt)) {
                consult.GetField("vet", (JSONObject vet) => {
                    consultation.veterinary = Veterinary.FromJSONObject(vet);
                    vet.GetField("firstname", (JSONObject firstname) => {
                        consultation.vetFirstname = JSONUtilities.GetCleanString(firstname);
                    }, JSONUtilities.FailedGetField);
                    vet.GetField("lastname", (JSONObject lastname) => {
                        consultation.vetLastname = JSONUtilities.GetCleanString(lastname);
                    }, JSONUtilities.FailedGetField);
                }, JSONUtilities.FailedGetField);
            }
        }, JSONUtilities.FailedGetField);
        consult.GetField("startedAt", (JSONObject startedAt) => {
            System.DateTime.TryParse(JSONUtilities.GetCleanString(startedAt), out consultation.startedAt);
        }, JSONUtilities.FailedOptionalField);
        consult.GetField("hungUpAt", (JSONObject hungUpAt) => {
            System.DateTime.TryParse(JSONUtilities.GetCleanString(hungUpAt), out consultation.hungUpAt);
        }, JSONUtilities.FailedOptionalField);
        consult.GetField("finishedAt", (JSONObject finishedAt) => {
            System.DateTime.TryParse(JSONUtilities.GetCleanString(finishedAt), out consultation.finishedAt);
        }, JSONUtilities.FailedOptionalField);
        // The latest stage that has a timestamp wins: finished beats hung up, which beats started,
        // which beats scheduled. With no timestamp the status is REQUESTED.
        if (consultation.finishedAt > System.DateTime.MinValue) {
            consultation.status = STATUS.FINISHED;
        }
        else if (consultation.hungUpAt > System.DateTime.MinValue) {
            consultation.status = STATUS.HANGED;
        }
        else if (consultation.startedAt > System.DateTime.MinValue) {
            consultation.status = STATUS.STARTED;
        }
        else if (consultation.scheduledAt > System.DateTime.MinValue) {
            consultation.status = STATUS.SCHEDULED;
        }
        else {
            consultation.status = STATUS.REQUESTED;
        }
        consult.GetField("owner", (JSONObject owner) => {
            consultation.owner = Owner.FromJSONObject(owner);
        }, JSONUtilities.FailedGetField);
        consult.GetField("price", (JSONObject price) => {
            if (!price.IsNull) { 
                
                // The invariant culture makes "12.5" parse as twelve and a half on any locale. A
                // JSON null price is stored as 0.
                consultation.price = float.Parse(JSONUtilities.GetCleanString(price), CultureInfo.InvariantCulture);
            }
            else {
                Debug.Log("consult price = 0f");
                consultation.price = 0f;
            }
        }, JSONUtilities.FailedGetField);
        Debug.Log("Price ok");
        consult.GetField("clinic", (JSONObject clinic) => {
            clinic.GetField("name", (JSONObject clinicName) => {
                consultation.clinicName = JSONUtilities.GetCleanString(clinicName);
            }, JSONUtilities.FailedGetField);
        }, JSONUtilities.FailedGetField);
        Debug.Log("Clinic ok");
        consult.GetField("token", (JSONObject token) => {
            consultation.token = JSONUtilities.GetCleanString(token);
        }, JSONUtilities.FailedOptionalField);
        Debug.Log("Token ok");
        // The refund is only set when the field exists and parses as a number; otherwise it stays
        // 0.
        if (consult.HasField("paymentRefundAmount")) {
            consult.GetField("paymentRefundAmount", (JSONObject refund) => {
                if (float.TryParse(JSONUtilities.GetCleanString(refund), NumberStyles.Float, CultureInfo.InvariantCulture, out float refundAmount)) {
                    consultation.refundAmount = refundAmount;
                }
            }, JSONUtilities.FailedOptionalField);
        }
        Debug.Log("Payment Refund ok");
        consult.GetField("reference", (JSONObject reference) => {
            consultation.reference = JSONUtilities.GetCleanString(reference);
        }, JSONUtilities.FailedOptionalField);
        Debug.Log("Reference ok");

        return consultation;
    }
}
